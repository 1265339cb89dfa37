/*
 * One generated verification code, tied to a product and its category; VerifyProduct checks posted
 * codes against these.
 */
namespace VeldaLix.Models;

public class ProductsRandomCode
{
    public long Id { get; set; }
    public string? RandomCode { get; set; }
    public long ProductId { get; set; }
    public long CategoryId { get; set; }
    public bool? IsActive { get; set; }
    public DateTime? CreatedAt { get; set; }
}
