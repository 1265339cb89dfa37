/*
 * A product category, keyed by CategoryId through the Key attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace VeldaLix.Models;

public class ProductCategory
{
    [Key]
    public long CategoryId { get; set; }
    public string? CategoryName { get; set; }
}
