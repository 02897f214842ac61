/*
 * Takes single-file uploads and stores them under the site's Upload folder: ExportFile puts images
 * in img, ExportFilevoice puts audio in mp3 and ExportFilevideo puts video in mp4. Each action
 * checks the first posted file, then holds SaveLock while it picks a name that does not clash with
 * an existing file and saves it. It answers with a JSON uploadFile: code 0 with the web path in
 * data, or code -1 with an error message. The three actions differ only in the media type given to
 * IsMediaFile and in the folder.
 */
using MiroRio.Areas.Admin.Controllers;
using Angel.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace MiroRio.Controllers
{
    public class UploadController : ABaseController
    {
        //
        // GET: /Upload/

        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Decides by the extension's MIME mapping only, not by the file's content; for example
        /// "a.png" maps to "image/png" and passes as "image". SVG images, which can carry script,
        /// are refused.
        /// </summary>
        private static bool IsMediaFile(string fileName, string mediaType)
        {
            string mime = MimeMapping.GetMimeMapping(fileName);
            return mime != null && mime.StartsWith(mediaType + "/", StringComparison.OrdinalIgnoreCase)
                && !mime.StartsWith("image/svg", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Choosing a free name and saving the file happen under this lock, so two uploads with the
        /// same name at once get different names.
        /// </summary>
        private static readonly object SaveLock = new object();

        #region...文件上传

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <returns></returns>
        public JsonResult ExportFile()
        {
            uploadFile upf = new uploadFile();
            try
            {
                // With no file in the request this throws, and the catch returns code -1.
                HttpPostedFileBase fileupload = Request.Files[0];

                // Splitting the bare file name on '.' is how a missing extension is found: "photo"
                // gives one part and is refused, while "photo.png" gives two.
                string[] strfilename = System.IO.Path.GetFileName(fileupload.FileName).Split(new char[] { '.' });

                // Each failed condition returns code -1 with an empty data path before anything is
                // written to disk.
                if (fileupload == null || string.IsNullOrEmpty(fileupload.FileName) || fileupload.ContentLength == 0 || strfilename.Length < 2 || !IsMediaFile(fileupload.FileName, "image"))
                {
                    upf.code = -1;
                    upf.data = new UploadFileData<string>("");
                    upf.msg = "上传出错!请检查文件名或文件内容";
                    return Json(upf);
                }

                //取文件相对路径
                string _fileRelName = string.Empty;

                string _path = Server.MapPath("~/Upload/img/");

                //设置物理路径
                string sysPath = Server.MapPath("~/Upload/img/");
                //取原文件名称
                lock (SaveLock)
                {
                    string sFileName = System.IO.Path.GetFileName(fileupload.FileName);
                    int iloop = 0;
                    // Appends _1, _2 and so on to the original base name until the name is free.
                    // For example, if a.png and a_1.png exist, the upload is saved as a_2.png.
                    // Each try is built from the original name and not from the previous try, so
                    // suffixes do not pile up.
                    while (System.IO.File.Exists(sysPath + sFileName))
                    {
                        sFileName = System.IO.Path.GetFileNameWithoutExtension(fileupload.FileName) + "_" + (++iloop) + System.IO.Path.GetExtension(fileupload.FileName);
                    }

                    _fileRelName = sFileName;

                    //判断是否存在该目录
                    if (!System.IO.Directory.Exists(_path))
                    {
                        // Creating the folder when it is absent lets the save below succeed on a
                        // site that has no uploads yet.
                        System.IO.Directory.CreateDirectory(_path);
                    }
                    // Saving inside the lock matters: once the file exists, a concurrent upload
                    // with the same name sees it and moves on to the next suffix.
                    fileupload.SaveAs(System.IO.Path.Combine(sysPath, _fileRelName));
                }

                upf.code = 0;
                // The returned path is site-relative, for example /Upload/img/a_2.png, so the
                // client can reference the stored file.
                upf.data = new UploadFileData<string>(System.IO.Path.Combine("/Upload/img/", _fileRelName));
                upf.msg = "上传成功";
                return Json(upf);
            }
            catch (Exception ex)
            {
                // Any exception ends here, including one from an empty Request.Files. data is not
                // assigned, and the client gets only the generic message.
                upf.code = -1;
                upf.msg = "上传出错!请检查文件名或文件内容";
                return Json(upf, JsonRequestBehavior.AllowGet);
            }
        }

         /// <summary>
         /// Same flow as ExportFile, with audio MIME types and the mp3 folder: a .mp3 file passes
         /// and a .png file is refused.
         /// </summary>
         public JsonResult ExportFilevoice()
        {
            uploadFile upf = new uploadFile();
            try
            {
                HttpPostedFileBase fileupload = Request.Files[0];

                string[] strfilename = System.IO.Path.GetFileName(fileupload.FileName).Split(new char[] { '.' });

                if (fileupload == null || string.IsNullOrEmpty(fileupload.FileName) || fileupload.ContentLength == 0 || strfilename.Length < 2 || !IsMediaFile(fileupload.FileName, "audio"))
                {
                    upf.code = -1;
                    upf.data = new UploadFileData<string>("");
                    upf.msg = "上传出错!请检查文件名或文件内容";
                    return Json(upf);
                }
                //取文件相对路径
                string _fileRelName = string.Empty;

                string _path = Server.MapPath("~/Upload/mp3/");

                //设置物理路径
                string sysPath = Server.MapPath("~/Upload/mp3/");
                //取原文件名称
                lock (SaveLock)
                {
                    string sFileName = System.IO.Path.GetFileName(fileupload.FileName);
                    int iloop = 0;
                    while (System.IO.File.Exists(sysPath + sFileName))
                    {
                        // This uses the same suffix scheme as the image upload, so a name only has
                        // to be free within the mp3 folder.
                        sFileName = System.IO.Path.GetFileNameWithoutExtension(fileupload.FileName) + "_" + (++iloop) + System.IO.Path.GetExtension(fileupload.FileName);
                    }

                    _fileRelName = sFileName;

                    //判断是否存在该目录
                    if (!System.IO.Directory.Exists(_path))
                    {
                        System.IO.Directory.CreateDirectory(_path);
                    }
                    fileupload.SaveAs(System.IO.Path.Combine(sysPath, _fileRelName));
                }

                upf.code = 0;
                upf.data = new UploadFileData<string>(System.IO.Path.Combine("/Upload/mp3/", _fileRelName));
                upf.msg = "上传成功";
                return Json(upf);
            }
            catch (Exception ex)
            {
                upf.code = -1;
                upf.msg = "上传出错!请检查文件名或文件内容";
                return Json(upf, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Same flow again, for video types and the mp4 folder; for example clip.mp4 maps to
        /// video/mp4 and is accepted.
        /// </summary>
        public JsonResult ExportFilevideo()
        {
            uploadFile upf = new uploadFile();
            try
            {
                HttpPostedFileBase fileupload = Request.Files[0];

                string[] strfilename = System.IO.Path.GetFileName(fileupload.FileName).Split(new char[] { '.' });

                if (fileupload == null || string.IsNullOrEmpty(fileupload.FileName) || fileupload.ContentLength == 0 || strfilename.Length < 2 || !IsMediaFile(fileupload.FileName, "video"))
                {
                    upf.code = -1;
                    upf.data = new UploadFileData<string>("");
                    upf.msg = "上传出错!请检查文件名或文件内容";
                    return Json(upf);
                }
                //取文件相对路径
                string _fileRelName = string.Empty;

                string _path = Server.MapPath("~/Upload/mp4/");

                //设置物理路径
                string sysPath = Server.MapPath("~/Upload/mp4/");
                //取原文件名称
                lock (SaveLock)
                {
                    string sFileName = System.IO.Path.GetFileName(fileupload.FileName);
                    int iloop = 0;
                    while (System.IO.File.Exists(sysPath + sFileName))
                    {
                        sFileName = System.IO.Path.GetFileNameWithoutExtension(fileupload.FileName) + "_" + (++iloop) + System.IO.Path.GetExtension(fileupload.FileName);
                    }

                    _fileRelName = sFileName;

                    //判断是否存在该目录
                    if (!System.IO.Directory.Exists(_path))
                    {
                        System.IO.Directory.CreateDirectory(_path);
                    }
                    // The lock is the shared SaveLock, so a video upload waits while an image or
                    // audio upload is choosing its name.
                    fileupload.SaveAs(System.IO.Path.Combine(sysPath, _fileRelName));
                }


                upf.code = 0;
                upf.data = new UploadFileData<string>(System.IO.Path.Combine("/Upload/mp4/", _fileRelName));
                upf.msg = "上传成功";
                return Json(upf);
            }
            catch (Exception ex)
            {
                upf.code = -1;
                upf.msg = "上传出错!请检查文件名或文件内容";
                return Json(upf, JsonRequestBehavior.AllowGet);
            }
        }

        #endregion
    }
}
