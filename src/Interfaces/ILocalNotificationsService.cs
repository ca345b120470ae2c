/*
 * Contract for raising a local notification with a title, message and string key-value data.
 */
namespace EvraBex.Interfaces;

public interface ILocalNotificationsService
{
    void ShowNotification(string title, string message, IDictionary<string, string> data);
}
