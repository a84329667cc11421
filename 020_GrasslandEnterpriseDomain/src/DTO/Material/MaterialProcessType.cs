namespace Grassland.Enterprise.Domain.DTO.Material
{
    /// <summary>
    /// InDirectMaterialIssueNote is zero, so an unset value reads as an indirect material issue
    /// note.
    /// </summary>
    public enum MaterialProcessType
    {
        InDirectMaterialIssueNote,

        /// <summary>
        /// 领料单
        /// </summary>
        MaterialIssueNote,

        /// <summary>
        /// 退料单
        /// </summary>
        MaterialReturnNote,

        /// <summary>
        /// 工作单
        /// </summary>
        WorkSheet
    }
}
