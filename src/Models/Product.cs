/*
 * A catalogue product row, linked to its category through CategoryId and the optional Category
 * navigation. The tests show ProductImage holding a bare file name under UploadedProductImages.
 */
namespace VeldaLix.Models;

public class Product
{
    public long ProductId { get; set; }
    public long CategoryId { get; set; }
    public ProductCategory? Category { get; set; }
    public string? ProductName { get; set; }
    public long? ProductPrice { get; set; }
    public string? Currency { get; set; }
    public string? Size { get; set; }
    public string? SizeUnit { get; set; }
    public string? ProductImage { get; set; }
    public bool? IsActive { get; set; }
    public DateTime? CreatedAt { get; set; }
    public DateTime? ModifiedAt { get; set; }
}
