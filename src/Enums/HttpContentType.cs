/*
 * Request body encodings: JSON, or URL-encoded form fields joined by ampersands.
 */
namespace CapCap.Enums;

public enum HttpContentType
{
    APPLICATION_JSON,
    APPLICATION_FORM,
}
