/*
 * Reads stored image bytes by image name: the DbProvider given at construction is kept and handed
 * to a new ImageAccess for every lookup, which returns the result unchanged.
 */
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Summary description for Image.
    /// </summary>
    public class Image
    {
        protected DbProvider dbProvider;

        public Image(DbProvider dbProvider)
        {
            this.dbProvider = dbProvider;
        }

        public byte[] GetImageByImageName(string imageName)
        {
            ImageAccess imageAccess = new ImageAccess(this.dbProvider);
            return imageAccess.GetImageByImageName(imageName);
        }
    }
}
