/*
 * Declares the handler signature for EventDBImportSumVAT7MOPO: the sender and its event object.
 */
namespace AxMotorXLib
{

    public delegate void _DMotorXEvents_EventDBImportSumVAT7MOPOEventHandler(object sender, _DMotorXEvents_EventDBImportSumVAT7MOPOEvent e);
}
