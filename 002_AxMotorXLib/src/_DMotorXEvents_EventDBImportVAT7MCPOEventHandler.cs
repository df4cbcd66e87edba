/*
 * Declares the handler signature for EventDBImportVAT7MCPO: the sender and its event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventDBImportVAT7MCPOEventHandler(object sender, _DMotorXEvents_EventDBImportVAT7MCPOEvent e);
}
