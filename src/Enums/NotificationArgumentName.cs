/*
 * Names of the arguments that a notification can carry.
 */
namespace CapCap.Enums;

public enum NotificationArgumentName
{
    MessageBody,
    MessageCaption,
    RequestOpenSettings,
}
