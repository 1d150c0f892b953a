/*
 * Declares ImageManager, a class whose only member is an empty public constructor.
 */
namespace ir.mirenor.appche2.Editors.Options
{
    public class ImageManager {
    
        public ImageManager(){}
    }
}
