/*
 * The product and category ids posted to ask for new codes.
 */
namespace VeldaLix.ViewModels.RequestModels;

public class GenerateProductCodes
{
    public long ProductId { get; set; }
    public long CategoryId { get; set; }
}
