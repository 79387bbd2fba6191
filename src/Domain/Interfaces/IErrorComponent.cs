/*
 * Single-method contract for reporting an error with a title and message.
 */
namespace dormelia.Domain.Interfaces;

public interface IErrorComponent
{
    void ShowError(string title, string message);
}
