/*
 * Outcomes of a conversation start request, reported in ConversationStartData.Result.
 */
namespace ObvoLin.DialogSystem
{
    public enum ConversationStartResult
    {
        Success,
        Failed,
        Failed_Allready_Started,
        Failed_No_Initial_Node,
        Success_And_Finished
    }
}
