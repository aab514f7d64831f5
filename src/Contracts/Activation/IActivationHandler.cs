/*
 * A handler that says whether it applies, then handles asynchronously.
 */
namespace CapCap.Contracts.Activation;

public interface IActivationHandler
{
    bool CanHandle();

    Task HandleAsync();
}
