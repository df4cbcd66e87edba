/*
 * Declares the handler for EventSetSource, which receives the sender and the eight-string event
 * object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventSetSourceEventHandler(object sender, _DMotorXEvents_EventSetSourceEvent e);
}
