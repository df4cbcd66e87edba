/*
 * Declares the handler for EventGetExVar, which receives the sender and its event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventGetExVarEventHandler(object sender, _DMotorXEvents_EventGetExVarEvent e);
}
