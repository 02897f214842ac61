using System.Web;

namespace MiroRio
{
    /// <summary>
    /// Every setting is kept as a string, MaxFileUpload included, so any numeric use needs a
    /// conversion first.
    /// </summary>
    public class SystemModel
    {
        /// <summary>
        /// 系统名称
        /// </summary>
        public string AngelSystemName { get; set; }
        /// <summary>
        /// 查看日志
        /// </summary>
        public string LogMonitor { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string AngelVersion { get; set; }
        /// <summary>
        /// 文件上传大小
        /// </summary>
        public string MaxFileUpload { get; set; }
        /// <summary>
        /// 上传文件类型
        /// </summary>
        public string UploadFileType { get; set; }
        /// <summary>
        /// 版权信息
        /// </summary>
        public string CopyRight { get; set; }
    }
}
