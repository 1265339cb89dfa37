/*
 * Holds just a category name for product detail output.
 */
namespace VeldaLix.ViewModels;

public class ProductDetailViewModel
{
    public string? CategoryName { get; set; }
}
