/*
 * Exposes the buttons of the separate operation panel form under MainForm's own member names, so
 * code that uses these names reaches that form's controls. Each property reads _operationPanelForm
 * on every access and returns null while that field is null.
 */
namespace VisionPickPlace
{
    /// <summary>
    /// 操作面板上的按钮：MainForm 以同名成员访问 OperationPanelForm 的按钮。
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// A null result means there is no panel form yet; dereferencing it at that point throws.
        /// </summary>
        private Button btnOperationResetCount => _operationPanelForm?.btnOperationResetCount;
        private Button btnOperationRun => _operationPanelForm?.btnOperationRun;
        private Button btnOperationSingleRun => _operationPanelForm?.btnOperationSingleRun;
        private Button btnOperationRunResume => _operationPanelForm?.btnOperationRunResume;
        private Button btnOperationHardStop => _operationPanelForm?.btnOperationHardStop;
        private Button btnOperationSoftStop => _operationPanelForm?.btnOperationSoftStop;
        private Button btnOperationHardPause => _operationPanelForm?.btnOperationHardPause;
        private Button btnOperationSoftPause => _operationPanelForm?.btnOperationSoftPause;
        private Button btnOperationResume => _operationPanelForm?.btnOperationResume;
        private Button btnOperationSystemReset => _operationPanelForm?.btnOperationSystemReset;
        private Button btnOperationRunSoftPauseResume => _operationPanelForm?.btnOperationRunSoftPauseResume;
        private Button btnOperationRunPauseResume => _operationPanelForm?.btnOperationRunPauseResume;
        private Button btnOperationHardStopReset => _operationPanelForm?.btnOperationHardStopReset;
        private Button btnOperationHardPauseResume => _operationPanelForm?.btnOperationHardPauseResume;
        private Button btnOperationMultiAxisReset => _operationPanelForm?.btnOperationMultiAxisReset;
    }
}
