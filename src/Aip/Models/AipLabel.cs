/*
 * Defines the label model filled from the information protection library, plus enums for action
 * source, protection type and assignment method.
 */
using Microsoft.InformationProtection;

namespace Aip.Service.Aip.Models
{
    /// <summary>
    /// A sensitivity label of the tenant, as AipUtils.LabelToAip converts it.
    /// </summary>
    public class AipLabel
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int Sensitivity { get; set; }
        public string Description { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        /// <summary>
        /// Typed with the library's own ActionSource, not AipActionSource below.
        /// </summary>
        public ActionSource ActionSource { get; set; }
        /// <summary>
        /// Starts as an empty list, so a label without sublabels has no null Children.
        /// </summary>
        public List<AipLabel> Children { get; set; } = new List<AipLabel>();
    }

    #region API_AIP_LableActionSource

    /// <summary>
    /// Members take 0 to 3 in declaration order, so reordering them changes their numeric values.
    /// </summary>
    public enum AipActionSource
    {
        Manual,
        Automatic,
        Recommended,
        Default
    }
    #endregion

    #region API_AIP_ProtectionType

    public enum AipProtectionType
    {
        TemplateBased,
        Custom
    }
    #endregion

    #region API_AIP_AssignmentMethod

    public enum AipAssignmentMethod
    {
        Standard,
        Privileged,
        Auto
    }
    #endregion
}
