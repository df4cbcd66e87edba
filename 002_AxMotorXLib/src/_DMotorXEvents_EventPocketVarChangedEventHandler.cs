/*
 * Declares the handler for EventPocketVarChanged, which receives the sender and its event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventPocketVarChangedEventHandler(object sender, _DMotorXEvents_EventPocketVarChangedEvent e);
}
