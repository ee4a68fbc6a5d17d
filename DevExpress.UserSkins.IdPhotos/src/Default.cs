/*
 * Provides a pair of skin identifier strings through a read-only property.
 */
namespace DevExpress.UserSkins.IdPhotos {
    public class Default {
        public Default() {
        }
        public string[] SkinInfo1 {
            get {
                // Each read returns a new array, so caller changes don't persist.
                return new string[] { "IdPhotosSkin", "idphotosskin." };
            }
        }
    }
}
