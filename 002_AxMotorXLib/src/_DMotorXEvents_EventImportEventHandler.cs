/*
 * Declares the handler for EventImport, which receives the sender and the ten-string event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventImportEventHandler(object sender, _DMotorXEvents_EventImportEvent e);
}
