using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using QRCoder;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for QRCodeDia.xaml. Shows a text (a help web address) as a QR code to
    /// scan with a phone; OK closes it.
    /// </summary>
    public partial class QRCodeDia : Window
    {
        public QRCodeDia(string text)
        {
            InitializeComponent();
            Topmost = true;
            title.Text = text;
            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += (s, e) => Close();

            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            {
                byte[] png = new PngByteQRCode(data).GetGraphic(10);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(png);
                image.EndInit();
                qrImage.Source = image;
            }
        }
    }
}
