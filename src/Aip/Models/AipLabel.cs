namespace Aip.Service.Aip.Models
{
    #region API_AIP_LableActionSource

    /// <summary>
    /// Manual is the zero member, so an unset field reads as Manual.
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

    /// <summary>
    /// An unset field of this type reads as TemplateBased.
    /// </summary>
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
