/*
 * JSON reply envelope; StatusCode carries values such as 201 or 404 beside the Status flag.
 */
namespace VeldaLix.ViewModels.ResponseModels;

public class CommonResponse<T>
{
    public bool Status { get; set; }
    public string? Message { get; set; }
    public int StatusCode { get; set; }
    public T? Data { get; set; }
}
