using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// A class to access the image data. It supports only reading data only.
	/// </summary>
	public class ImageAccess
	{
		private DbProvider dbProvider = null;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="dbProvider"></param>
		public ImageAccess(DbProvider dbProvider)
		{
			this.dbProvider = dbProvider;
		}

		///<summary>
		/// Get image content based on image name.
		///</summary>
		/// <param name="imageName">Image name.</param>
		public byte[] GetImageByImageName(string imageName)
		{
			// Read-only lookup: returns null when no image has this name. A null name is sent as
			// an empty string, since the parameter needs a value.
			IDataReader reader = null;

			byte[] bytesImageContent = null;

			try
			{
				string strSqlText = "SELECT ImageData FROM ITA_Images WHERE ImageName = @ImageName";

				SqlStatement objSqlStatement = new SqlStatement(strSqlText);
				objSqlStatement.AddDbParameter(new DbParameter("ImageName", DBTYPE.NVarChar, 256, imageName == null ? "" : imageName));

				reader = dbProvider.Read(objSqlStatement);
                if (reader.Read())
                {
                    string base64EncodedImage = (string) reader["ImageData"];
                    // Images are stored as Base64 text and decoded here; malformed text throws
                    // FormatException.
                    bytesImageContent = System.Convert.FromBase64String(base64EncodedImage);
                }
            }
            catch (System.SystemException objException)
			{
				throw objException;
			}
			finally
			{
				// The reader is closed on every path so the connection it holds is released even
				// when decoding fails.
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
					reader = null;
				}
			}

			return bytesImageContent;
		}
	}
}
