/*
 * Serves a captcha. Index makes five random characters and stores them in session under
 * "checkcode" for a later comparison. It then draws them with noise lines and dots and writes them
 * as a GIF straight into the response. The characters come from a cryptographic generator, and the
 * noise only uses the ordinary Random.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Mvc;

namespace MiroRio.Controllers
{
    public class CheckCodeController : Controller
    {


        public ActionResult Index()
        {
            CreateCheckCodeImage(GenerateCheckCode());
            return View();
        }


        private string GenerateCheckCode()
        {
            int number;
            char code;
            string checkCode = String.Empty;

            byte[] buffer = new byte[4];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < 5; i++)
                {
                    random.GetBytes(buffer);
                    // Masking with int.MaxValue clears the sign bit, so the modulo results below
                    // are never negative.
                    number = BitConverter.ToInt32(buffer, 0) & int.MaxValue;

                    // An even number gives number % 10, which is also even, so the digit is 0, 2,
                    // 4, 6 or 8. An odd number gives an odd offset from 'A', for example 1 for B
                    // or 25 for Z.
                    if (number % 2 == 0)
                        code = (char)('0' + (char)(number % 10));
                    else
                        code = (char)('A' + (char)(number % 26));

                    switch (code)
                    {
                        case '0':
                        case 'o':
                        case 'L':
                        case 'I':
                            // A rejected character does not count. Stepping i back makes the loop
                            // draw again until five accepted characters are collected, so the code
                            // is always five long.
                            i--;
                            continue;
                    }

                    checkCode += code.ToString();
                }
            }

            // The expected answer is in session before drawing starts, so it stays set even if
            // rendering throws.
            Session["checkcode"] = checkCode;

            return checkCode;
        }


        /// <summary>
        /// 创建验证码的图片
        /// </summary>
        /// <param name="checkCode"></param>
        private void CreateCheckCodeImage(string checkCode)
        {
            if (checkCode == null || checkCode.Trim() == String.Empty)
                return;

            // The width grows with the code length: five characters give ceil(62.5) = 63 pixels,
            // by 22 pixels high.
            System.Drawing.Bitmap image = new System.Drawing.Bitmap((int)Math.Ceiling((checkCode.Length * 12.5)), 22);
            Graphics g = Graphics.FromImage(image);

            try
            {
                //生成随机生成器
                Random random = new Random();

                //清空图片背景色
                g.Clear(Color.White);

                //画图片的背景噪音线
                for (int i = 0; i < 25; i++)
                {
                    int x1 = random.Next(image.Width);
                    int x2 = random.Next(image.Width);
                    int y1 = random.Next(image.Height);
                    int y2 = random.Next(image.Height);

                    using (Pen pen = new Pen(Color.Silver))
                    {
                        g.DrawLine(pen, x1, y1, x2, y2);
                    }
                }

                Font font = new System.Drawing.Font("Arial", 12, (FontStyle.Bold | FontStyle.Italic));
                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height),
                 Color.Blue, Color.DarkRed, 1.2f, true);



                // The text is drawn after the silver lines so it sits on top of them, and before
                // the dots so those speckle over it.
                g.DrawString(checkCode, font, brush, 2, 2);
                font.Dispose();
                brush.Dispose();


                //画图片的前景噪音点
                for (int i = 0; i < 100; i++)
                {
                    int x = random.Next(image.Width);
                    int y = random.Next(image.Height);

                    // Random.Next() gives a non-negative int that is used as a packed ARGB value,
                    // so each dot gets an arbitrary colour.
                    image.SetPixel(x, y, Color.FromArgb(random.Next()));
                }

                //将图片输出到Http相应
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                // Clearing buffered content first leaves only the GIF bytes in the response body.
                Response.ClearContent();
                Response.ContentType = "image/Gif";
                Response.BinaryWrite(ms.ToArray());
            }
            finally
            {
                // Disposing in finally releases the graphics and bitmap even if drawing or saving
                // throws.
                g.Dispose();
                image.Dispose();
            }
        }
    }
}
