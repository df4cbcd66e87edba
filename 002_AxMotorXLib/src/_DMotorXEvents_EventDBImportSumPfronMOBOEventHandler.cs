/*
 * Declares the handler signature for EventDBImportSumPfronMOBO: the sender and its event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventDBImportSumPfronMOBOEventHandler(object sender, _DMotorXEvents_EventDBImportSumPfronMOBOEvent e);
}
