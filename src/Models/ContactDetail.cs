/*
 * One stored contact-form inquiry; the SaveContactUs tests show the posted phone field landing in
 * Mobile.
 */
namespace VeldaLix.Models;

public class ContactDetail
{
    public long Id { get; set; }
    public string? Name { get; set; }
    public string? Email { get; set; }
    public string? Mobile { get; set; }
    public string? Message { get; set; }
    public bool? IsActive { get; set; }
    public DateTime? CreatedAt { get; set; }
}
