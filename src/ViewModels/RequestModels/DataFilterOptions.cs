/*
 * Paging, search and sort settings like those DataTableLoadView reads, plus a date range and a
 * user id, all optional and kept as strings or nullable ints.
 */
namespace VeldaLix.ViewModels.RequestModels;

public class DataFilterOptions
{
    public int? PageSize { get; set; }
    public int? Start { get; set; }
    public int? Skip { get; set; }
    public string? SearchValue { get; set; }
    public string? SortColumn { get; set; }
    public string? SortColumnDirection { get; set; }
    public string? StartDate { get; set; }
    public string? EndDate { get; set; }
    public string? UserID { get; set; }
}
