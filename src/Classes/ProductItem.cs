using System;
using System.Windows.Media.Imaging;

namespace AudioPhone7.Classes
{
    /// <summary>
    /// A product entry whose image is loaded from the Products folder by file name.
    /// </summary>
    public class ProductItem
    {
        private Guid _iD;
        private string _productname;
        private string _deeplink;
        private string _imageFileName;
        private string _description;

        // Getter/Setters
        public Guid ID { get { return _iD; } set { _iD = value; } }
        public string ProductName { get { return _productname; } set { _productname = value; } }
        public string DeepLink { get { return _deeplink; } set { _deeplink = value; } }
        public string ImageFileName
        {
            get { return _imageFileName; }
            set { _imageFileName = value; }
        }
        public string Description { get { return _description; } set { _description = value; } }

        // Constructor
        public ProductItem()
        {
            // Clear out guid
            ID = new Guid();
        }

        public BitmapImage ImageSource
        {
            // Later we might not want to work with a seperate folder if we have more
            // than 1 page referring to the images
            get
            {
                // A new BitmapImage is built on every read. For example, ImageFileName "a.png"
                // gives the relative path "Products\a.png".
                return new BitmapImage(new Uri(@"Products\" + ImageFileName, UriKind.Relative));
            }
            // The empty setter keeps the property read/write. Assigned values are discarded.
            set { }
        }


    }
}
