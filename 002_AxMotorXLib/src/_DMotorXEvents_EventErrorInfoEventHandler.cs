/*
 * Declares the handler for EventErrorInfo, which receives the sender and the eight-string event
 * object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventErrorInfoEventHandler(object sender, _DMotorXEvents_EventErrorInfoEvent e);
}
