/*
 * Declares the handler signature for EventDBImportPfronMCPO: the sender and its event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventDBImportPfronMCPOEventHandler(object sender, _DMotorXEvents_EventDBImportPfronMCPOEvent e);
}
