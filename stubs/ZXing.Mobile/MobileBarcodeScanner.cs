// Stands in for ZXing.Net.Mobile's MobileBarcodeScanner and MobileBarcodeScanningOptions; ZXing.Net decodes the device's photo.
using System;
using System.IO;
using System.Threading.Tasks;
using StbImageSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public bool DisableAutofocus { get; set; }
        public bool TryHarder { get; set; }
        public bool UseNativeScanning { get; set; }
    }

    public class MobileBarcodeScanner
    {
        // Stub-only: the device's camera; gives the path of the image it photographs, or null when the scan is cancelled.
        public static Func<string> Camera;

        // The code in the photo, or null (a cancelled scan) when there is no photo or nothing is read from it.
        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            var path = Camera?.Invoke();
            if (path == null)
            {
                return Task.FromResult<Result>(null);
            }
            try
            {
                ImageResult image;
                using (var stream = File.OpenRead(path))
                {
                    image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
                }
                var reader = new BarcodeReaderGeneric { AutoRotate = options.AutoRotate };
                reader.Options.TryHarder = options.TryHarder;
                return Task.FromResult(reader.Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32)));
            }
            catch (Exception)
            {
                return Task.FromResult<Result>(null);
            }
        }
    }
}
