/*
 * Holds one HTTP request header name and value as an observable pair; the translator skips entries
 * whose name is empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CapCap.Models;

public partial class HttpRequestHeader : ObservableObject
{
    [ObservableProperty]
    private string fieldName;

    [ObservableProperty]
    private string fieldValue;

    public HttpRequestHeader() : this(string.Empty,string.Empty){}
    
    public HttpRequestHeader(HttpRequestHeader header) : this(header.fieldName,header.fieldValue){}

    public HttpRequestHeader(string fieldName, string fieldValue)
    {
        FieldName = fieldName;
        FieldValue = fieldValue;
    }
}
