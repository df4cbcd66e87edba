/*
 * Declares the EventPazia handler, which alone returns an int; that int becomes the callback's
 * result.
 */
namespace AxMotorXLib
{

    public delegate int _DMotorXEvents_EventPaziaEventHandler(object sender, _DMotorXEvents_EventPaziaEvent e);
}
