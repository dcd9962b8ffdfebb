namespace Lanrotec.BaseCenter.Data
{
    /// <summary>
    /// 附在数据（如部门）上的连接，DataId 为所附数据的编号
    /// </summary>
    public class Connector
    {
        /// <summary>
        /// DepartmentService.Save fills Id when it is empty and sets DataId to the department id.
        /// </summary>
        public virtual string Id { get; set; }
        public virtual string DataId { get; set; }
    }
}
