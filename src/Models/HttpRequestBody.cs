/*
 * Represents one request body entry, whose kind tells the translator to send Value as is, convert
 * it, replace it with a language tag or the text, or read it as a nested container's size.
 */
using System.Text.Json.Serialization;
using CapCap.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CapCap.Models;

public partial class HttpRequestBody : ObservableObject
{
    [ObservableProperty, JsonIgnore]
    private HttpRequestBody self;
    
    [ObservableProperty]
    private HttpQueryValueKind valueKind;

    [ObservableProperty]
    private string key;

    private object _value;
    public object Value
    {
        get => _value;
        set
        {
            // Null is ignored, so the previous value stays.
            if (value == null)
                return;
            // Values read from JSON arrive as JsonElement and are unwrapped to double, string or
            // bool; other element kinds become an empty string.
            object val = value switch
            {
                System.Text.Json.JsonElement json => json.ValueKind switch
                {
                    System.Text.Json.JsonValueKind.Number => json.TryGetDouble(out var num) ? num : 0D,
                    System.Text.Json.JsonValueKind.String => json.ToString() ?? string.Empty,
                    System.Text.Json.JsonValueKind.True => true,
                    System.Text.Json.JsonValueKind.False => false,
                    _ => string.Empty
                },
                _ => value
            };
            SetProperty(ref _value, val);
        }
    }
    
    public HttpRequestBody():this(string.Empty,string.Empty,HttpQueryValueKind.String){}
    public HttpRequestBody(HttpRequestBody body):this(body.Key,body.Value,body.ValueKind){}
    public HttpRequestBody(string key,object value,HttpQueryValueKind valueKind)
    {
        Key = key;
        ValueKind = valueKind;
        Value = value;
        Self = this;
    }

    partial void OnValueKindChanged(HttpQueryValueKind value)
    {
        // Clearing and restoring Self raises change notifications that assigning the same
        // reference alone would not, so bindings on Self re-evaluate for the new kind.
        Self = null;
        Self = this;
    }
}
