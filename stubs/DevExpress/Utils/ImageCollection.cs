// Stand-in for DevExpress.Utils.ImageCollection (DevExpress WinForms): a list of images of one size.
namespace DevExpress.Utils
{
    public class ImageCollection
    {
        public Size ImageSize { get; set; } = new Size(16, 16);

        public List<Image> Images { get; } = new List<Image>();

        /// <summary>Adds the image, scaled to ImageSize when it differs.</summary>
        public void AddImage(Image image)
        {
            if (image.Size != ImageSize)
                image = new Bitmap(image, ImageSize);
            Images.Add(image);
        }
    }
}
