/*
 * One row for the product-codes table, pairing a code with its product and category names.
 */
namespace VeldaLix.ViewModels;

public class GetProductCodesViewModel
{
    public string? RandomCode { get; set; }
    public string? ProductName { get; set; }
    public string? CategoryName { get; set; }
    public DateTime? CreatedAt { get; set; }
    public long? TotalRecords { get; set; }
}
