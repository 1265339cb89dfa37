namespace VeldaLix.Models;

/// <summary>
/// One row of usp_ProductsCodeRecords; TotalRecords counts every row that matches the search.
/// </summary>
public class GetProductCodes
{
    public string? RandomCode { get; set; }
    public string? ProductName { get; set; }
    public string? CategoryName { get; set; }
    public DateTime? CreatedAt { get; set; }
    public long? TotalRecords { get; set; }
}
