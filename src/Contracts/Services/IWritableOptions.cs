/*
 * Options of type T whose Value is changed through an asynchronous update callback.
 */
namespace CapCap.Contracts.Services;

public interface IWritableOptions<T> where T : class, new()
{
    T Value { get; }

    Task UpdateAsync(Action<T> applyChanges);
}
