/*
 * Checks that the product name loses a trailing version number and is unchanged without one, and
 * that the skin info array gives the skin name before the resource prefix.
 */
using MelnoLia.Settings;
using Xunit;

namespace Tests
{
    public class SkinAndAppDataTests
    {
        [Fact]
        public void ProductNameLosesOnlyATrailingVersion()
        {
            Assert.Equal("IdPhotos", AppData.GetProductNameWithoutVersion("IdPhotos 3.1"));
            Assert.Equal("IdPhotos", AppData.GetProductNameWithoutVersion("IdPhotos"));
        }

        [Fact]
        public void SkinInfoGivesTheNameThenThePrefix()
        {
            Assert.Equal(new[] { "IdPhotosSkin", "idphotosskin." }, new DevExpress.UserSkins.IdPhotos.Default().SkinInfo1);
        }
    }
}
