/*
 * Turns a DataTables server-side post into nullable paging, search and sort values. A missing or
 * non-numeric start or length leaves that field null, and Skip always copies Start.
 */
namespace VeldaLix.ViewModels;

/// <summary>
/// The paging, search and ordering fields that a DataTables server-side table posts.
/// </summary>
public class DataTableLoadView
{
    public string? Draw { get; set; }
    public int? PageSize { get; set; }
    public int? Start { get; set; }
    public int? Skip { get; set; }
    public string? SearchValue { get; set; }
    public string? SortColumn { get; set; }
    public string? SortColumnDirection { get; set; }

    public DataTableLoadView LoadData(HttpContext context)
    {
        var form = context.Request.Form;
        Draw = form["draw"].FirstOrDefault();
        Start = int.TryParse(form["start"], out var start) ? start : null;
        Skip = Start;
        PageSize = int.TryParse(form["length"], out var length) ? length : null;
        SearchValue = form["search[value]"].FirstOrDefault();
        // order[0][column] holds an index such as 1, which picks the name posted as
        // columns[1][name], for instance RandomCode.
        SortColumn = form[$"columns[{form["order[0][column]"]}][name]"].FirstOrDefault();
        SortColumnDirection = form["order[0][dir]"].FirstOrDefault();
        return this;
    }
}
