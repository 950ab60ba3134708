using RobotOM;

namespace DynamoSimRSASync.Utils
{
    /// <summary>
    /// Builds selections of the structure's elements and cases from id lists. An id the structure
    /// doesn't have is left out, so a smaller selection tells that some are missing.
    /// </summary>
    internal class SyncHelpers
    {
        private readonly RobotStructure RSAStructure;

        internal SyncHelpers(RobotStructure rsaStructure)
        {
            RSAStructure = rsaStructure;
        }

        internal RobotSelection SetNodesSelection(List<int> ids) => SetSelection(IRobotObjectType.I_OT_NODE, ids);

        internal RobotSelection SetBarsSelection(List<int> ids) => SetSelection(IRobotObjectType.I_OT_BAR, ids);

        internal RobotSelection SetObjectsSelection(List<int> ids) => SetSelection(IRobotObjectType.I_OT_OBJECT, ids);

        internal RobotSelection SetCasesSelection(List<int> ids) => SetSelection(IRobotObjectType.I_OT_CASE, ids);

        private RobotSelection SetSelection(IRobotObjectType type, List<int> ids)
        {
            var selection = RSAStructure.Selections.Create(type);
            foreach (int id in ids)
                selection.AddOne(id);
            return selection;
        }
    }
}
