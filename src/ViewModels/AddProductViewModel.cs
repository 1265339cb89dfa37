/*
 * Product fields as a form carries them: Product without the Category navigation, IsActive and
 * timestamps.
 */
namespace VeldaLix.ViewModels;

public class AddProductViewModel
{
    public long ProductId { get; set; }
    public long CategoryId { get; set; }
    public string? ProductName { get; set; }
    public long? ProductPrice { get; set; }
    public string? Currency { get; set; }
    public string? Size { get; set; }
    public string? SizeUnit { get; set; }
    public string? ProductImage { get; set; }
}
