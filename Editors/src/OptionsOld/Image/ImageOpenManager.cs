/*
 * Drives the image options panel for one selected sprite: a preview of its picture, a horizontal
 * flip button and a vertical flip button. init must run first to find the panel's children and
 * attach ImageOptionClick handlers, which report touches back through onImageOpenClick.
 * updateSpriteRenderer then binds a target SpriteRenderer and its JSON record, and syncs the
 * preview and the flip arrows. Picking a gallery image replaces the target's sprite, writes the
 * image as PNG under the project data folder and marks the record's draw entry as a crop.
 */
using System.IO;
using Main.Managers.AppcheManager;
using Main.Managers.PlatformManager;
using Main.Managers.ProjectsManager.Converter;
using Main.Managers.UiManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ir.mirenor.appche2.Editors.OptionsOld.Image
{
    public class ImageOpenManager : MonoBehaviour
    {
        /// <summary>
        /// Target sprite being edited; the flip methods read and write its flip flags, so it must
        /// be set before any flip click.
        /// </summary>
        public SpriteRenderer spriteRenderer;

        private RectTransform imageOpenRectTransform;
        private RectTransform spriteRectTransform;
        private RectTransform spriteSignRectTransform;
        private SpriteRenderer spriteSignSpriteRenderer;
        private RectTransform flipXRectTransform;
        private RectTransform flipXRightRectTransform;
        private RectTransform flipXLeftRectTransform;
        private RectTransform flipYRectTransform;
        private RectTransform flipYTopRectTransform;
        private RectTransform flipYBottomRectTransform;

        /// <summary>
        /// JSON record of the target's grandparent object; onImagePicked reads its sprite source
        /// path and rewrites its draw entry.
        /// </summary>
        private JObject itemJObject;

        /// <summary>
        /// Looks children up by name, so the panel needs Pic/Pic, Flip/Hor/Right, Flip/Hor/Left,
        /// Flip/Ver/Top and Flip/Ver/Bottom; a missing name leaves a null that fails on its first
        /// use.
        /// </summary>
        public void init()
        {
            imageOpenRectTransform = (RectTransform) transform;
            spriteRectTransform = (RectTransform) imageOpenRectTransform
                .Find("Pic");
            spriteSignRectTransform = (RectTransform) spriteRectTransform
                .Find("Pic");
            spriteSignSpriteRenderer =
                spriteSignRectTransform.GetComponent<SpriteRenderer>();
            var imageOptionClick = spriteRectTransform.gameObject
                .AddComponent<ImageOptionClick>();
            imageOptionClick.imageClickType = ImageClickType.PIC;
            ScreenManager.changePivot((RectTransform) spriteSignSpriteRenderer.transform,
                ScreenManager.ReadyPoints.TopLeft);

            var flipRectTransform = (RectTransform) imageOpenRectTransform
                .Find("Flip");
            flipXRectTransform = (RectTransform) flipRectTransform
                .Find("Hor");
            flipXRightRectTransform = (RectTransform) flipXRectTransform
                .Find("Right");
            flipXLeftRectTransform = (RectTransform) flipXRectTransform
                .Find("Left");
            var flipXOptionClick = flipXRectTransform.gameObject
                .AddComponent<ImageOptionClick>();
            flipXOptionClick.imageClickType = ImageClickType.FLIP_X;

            flipYRectTransform = (RectTransform) flipRectTransform
                .Find("Ver");
            flipYTopRectTransform = (RectTransform) flipYRectTransform
                .Find("Top");
            flipYBottomRectTransform = (RectTransform) flipYRectTransform
                .Find("Bottom");
            var flipYOptionClick = flipYRectTransform.gameObject
                .AddComponent<ImageOptionClick>();
            flipYOptionClick.imageClickType = ImageClickType.FLIP_Y;
        }

        public void updateSpriteRenderer(SpriteRenderer spriteRenderer)
        {
            this.spriteRenderer = spriteRenderer;
            // The lookup key is the sprite's grandparent GameObject, and the map used is always
            // that of Pages[0].
            itemJObject = Builder.editorsBuilder.project
                .Pages[0].ObjectToJsonMap[spriteRenderer
                .gameObject.transform.parent.parent.gameObject];
            updatePic(spriteRenderer.sprite);
            // Passing false keeps the target's current flip and only makes the arrow indicators
            // match it.
            updateFlipX(false);
            updateFlipY(false);
        }

        /// <summary>
        /// Scales the preview so the texture rect keeps its aspect ratio: a wider rect takes the
        /// box width, otherwise the box height. With a 200x200 box, a 400x100 rect gives 200x50 and
        /// a 100x400 rect gives 50x200; a square rect goes to the height branch.
        /// </summary>
        public void updatePic(Sprite sprite)
        {
            spriteSignSpriteRenderer.sprite = sprite;
            if (sprite.textureRect.width >
                sprite.textureRect.height)
            {
                var spriteSize = spriteSignRectTransform.sizeDelta;
                spriteSignSpriteRenderer.size =
                    new Vector2(spriteSize.x,
                        spriteSize.x / sprite.textureRect.width *
                        sprite.textureRect.height);
            }
            else
            {
                var spriteSize = spriteSignRectTransform.sizeDelta;
                spriteSignSpriteRenderer.size =
                    new Vector2(
                        spriteSize.y / sprite.textureRect.height *
                        sprite.textureRect.width,
                        spriteSize.y);
            }
        }

        /// <summary>
        /// With toggle true the current flip is inverted, with false it is kept. Flipped shows the
        /// Right arrow and hides Left, unflipped the reverse, so exactly one arrow is active.
        /// </summary>
        public void updateFlipX(bool toggle)
        {
            var flipped = spriteRenderer.flipX;
            var flip = toggle ? !flipped : flipped;
            if (flip)
            {
                spriteRenderer.flipX = true;
                flipXRightRectTransform.gameObject.SetActive(true);
                flipXLeftRectTransform.gameObject.SetActive(false);
            }
            else
            {
                spriteRenderer.flipX = false;
                flipXRightRectTransform.gameObject.SetActive(false);
                flipXLeftRectTransform.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Same scheme on the vertical axis: flipped shows Bottom and hides Top, unflipped shows
        /// Top.
        /// </summary>
        public void updateFlipY(bool toggle)
        {
            var flipped = spriteRenderer.flipY;
            var flip = toggle ? !flipped : flipped;
            if (flip)
            {
                spriteRenderer.flipY = true;
                flipYBottomRectTransform.gameObject.SetActive(true);
                flipYTopRectTransform.gameObject.SetActive(false);
            }
            else
            {
                spriteRenderer.flipY = false;
                flipYBottomRectTransform.gameObject.SetActive(false);
                flipYTopRectTransform.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Gallery callback; path is a local file path, turned into a file URL for reading.
        /// </summary>
        public void onImagePicked(string path)
        {
            var texture2d = FilesManager.readImage
                ("file://" + path);
            // The crop rect is computed against the target renderer, and the sprite gets a centred
            // pivot at one pixel per unit.
            var rect = ImageConvert.cropSpriteRect(texture2d, spriteRenderer);
            var sprite = Sprite.Create(texture2d, rect,
                new Vector2(0.5f, 0.5f),
                1.0f);
            updatePic(sprite);
            spriteRenderer.sprite = sprite;
            // The whole loaded texture is encoded, not only the crop rect; the file name is the
            // record's source path appended directly after the data folder plus "/Page", replacing
            // any file already there.
            byte[] bytes = texture2d.EncodeToPNG();
            File.WriteAllBytes(Builder.editorsBuilder.Data +
                               "/Page" +
                               itemJObject["sprite"]["source"]
                                   ["path"]
                                   .Value<string>(), bytes);
            // The previous draw object is replaced, not merged, so any other keys it held are
            // dropped.
            var draw = new JObject();
            draw["type"] = "CROP";
            itemJObject["sprite"]["draw"] = draw;
        }

        /// <summary>
        /// Entry point for the ImageOptionClick handlers: PIC opens the gallery with onImagePicked
        /// as callback, and the flip types invert the current flip.
        /// </summary>
        public void onImageOpenClick(ImageClickType imageClickType)
        {
            switch (imageClickType)
            {
                case ImageClickType.PIC:
                    AndroidManager.showGallery(onImagePicked);
                    break;
                case ImageClickType.FLIP_X:
                    updateFlipX(true);
                    break;
                case ImageClickType.FLIP_Y:
                    updateFlipY(true);
                    break;
            }
        }

        public enum ImageClickType
        {
            PIC,
            FLIP_X,
            FLIP_Y
        }
    }
}
