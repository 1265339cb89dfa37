/*
 * An id and label pair, returned for the category and product pickers.
 */
namespace VeldaLix.ViewModels;

public class SelectedItems
{
    public long ItemCode { get; set; }
    public string? ItemName { get; set; }
}
