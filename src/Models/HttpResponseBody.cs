/*
 * Holds one step of the response key path, either a property name or an array index.
 */
using System;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CapCap.Models;

public partial class HttpResponseBody : ObservableObject
{
    [ObservableProperty, JsonIgnore]
    private HttpResponseBody self;
    
    [ObservableProperty]
    private string key;

    [ObservableProperty]
    private bool isArrayIndex;

    public HttpResponseBody() : this(string.Empty,false){}
    
    public HttpResponseBody(HttpResponseBody body) : this(body.key,body.IsArrayIndex){}

    public HttpResponseBody(string key, bool isArrayIndex)
    {
        Key = key;
        IsArrayIndex = isArrayIndex;
        Self = this;
    }

    partial void OnIsArrayIndexChanged(bool value)
    {
        // Turning IsArrayIndex on replaces a non-integer key with "0"; resetting Self then
        // notifies bindings on it.
        if (value && !Int32.TryParse(key, out _))
            Key = "0";
        Self = null;
        Self = this;
    }
}
