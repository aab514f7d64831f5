/*
 * Initialized with a resource dictionary, then gives localized strings by key.
 */
using System.Windows;

namespace CapCap.Contracts.Services;

public interface IAppLocalizationService
{
    void Initialize(ResourceDictionary resourceDictionary);

    string this[string key] { get; }
}
