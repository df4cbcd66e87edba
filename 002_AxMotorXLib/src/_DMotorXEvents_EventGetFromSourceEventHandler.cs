/*
 * Declares the handler for EventGetFromSource, which receives the sender and its event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventGetFromSourceEventHandler(object sender, _DMotorXEvents_EventGetFromSourceEvent e);
}
