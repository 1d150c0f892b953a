/*
 * Puts an image on a page item from its JSON sprite block. The image file is loaded through
 * FilesManager and turned into a sprite sized to the item's RectTransform, with opacity,
 * nine-slice borders and flips applied. In the editor the renderer comes from a nested child of
 * the Image prefab and the sprite is centered, with CROP images trimmed by cropSpriteRect to the
 * item's aspect. Otherwise a renderer is added directly and the sprite is pivoted at its top-left
 * corner. cropTexture2D separately builds a new scaled, center-cropped texture.
 */
using JetBrains.Annotations;
using Main.Managers.AppcheManager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Main.Managers.ProjectsManager.Converter
{
    public class ImageConvert
    {
        public static RectTransform editorImageSample;

        public static void init()
        {
            // Filled by ProjectConvert.init through this method; it stays null until then.
            editorImageSample = Resources.Load<RectTransform>("Prefabs/Image");
        }

        public static void convert(string basePath, GameObject childGameObject, JObject apchSpriteJson,
            string rootPath, bool isEditor, float opacity)
        {
            SpriteRenderer spriteRenderer;
            // Editor items are Image prefab instances whose SpriteRenderer sits two levels down,
            // at the first child of the first child.
            if (isEditor)
            {
                spriteRenderer = childGameObject.transform.GetChild(0).GetChild(0)
                    .GetComponent<SpriteRenderer>();
            }
            else
            {
                spriteRenderer = childGameObject.AddComponent<SpriteRenderer>();
            }

            // Sliced mode lets the renderer's size differ from the texture size and keeps the
            // nine-slice borders unscaled.
            spriteRenderer.drawMode = SpriteDrawMode.Sliced;

            var color = spriteRenderer.color;
            // Only alpha is replaced, so any tint already on the renderer is kept.
            color = new Color(color.r, color.g, color.b, opacity);
            spriteRenderer.color = color;

            var relativePath = apchSpriteJson["source"]["path"].Value<string>();

            if (isEditor && Application.platform == RuntimePlatform.Android)
            {
                basePath = "file://" + basePath;
            }

            // The final path is basePath, then the package folder, then the sprite's own relative
            // path, joined with no separator added.
            var texture2D = FilesManager.readImage(basePath + rootPath + relativePath);
            Vector2 spriteCenter;
            Vector2 spriteSize;
            Rect textureRect;
            // Borders stay zero unless the draw type is SLICED, so the other draw types stretch as
            // a plain quad.
            var borders = new Vector4(0, 0, 0, 0);
            var drawType = apchSpriteJson["draw"]["type"].Value<string>();
            if (drawType.Equals("SLICED"))
            {
                texture2D.wrapMode = TextureWrapMode.Repeat;
                var bordersJson = apchSpriteJson["draw"]["border"].Value<JObject>();
                var left = bordersJson["L"].Value<float>();
                var bottom = bordersJson["B"].Value<float>();
                var right = bordersJson["R"].Value<float>();
                var top = bordersJson["T"].Value<float>();
                // The JSON keys are read in the left, bottom, right, top order that Sprite.Create
                // expects for its border vector.
                borders = new Vector4(left, bottom, right, top);
            }

            if (isEditor)
            {
                // In the editor the pivot is centered; at runtime it is the top-left corner.
                spriteCenter = new Vector2(0.5f, 0.5f);
                spriteSize = childGameObject.GetComponent<RectTransform>().sizeDelta;
                // CROP is honoured only in the editor; at runtime the whole texture is always
                // used.
                if (drawType.Equals("CROP"))
                {
                    textureRect = cropSpriteRect(texture2D, spriteRenderer);
                }
                else
                {
                    textureRect = new Rect(new Vector2(0, 0),
                        new Vector2(texture2D.width, texture2D.height));
                }
            }
            else
            {
                spriteCenter = new Vector2(0f, 1f);
                spriteSize = childGameObject.GetComponent<RectTransform>().sizeDelta;
                textureRect = new Rect(new Vector2(0, 0),
                    new Vector2(texture2D.width, texture2D.height));
            }

            // A pixels-per-unit value of 1 makes one texture pixel equal one world unit, and
            // FullRect is the mesh type that sliced drawing needs.
            var sprite2D = Sprite.Create(texture2D, textureRect, spriteCenter, 1f, 0, SpriteMeshType.FullRect, borders, false);
            spriteRenderer.sprite = sprite2D;
            // The drawn size comes from the RectTransform's sizeDelta, so the rect must already be
            // applied before this method runs.
            spriteRenderer.size = spriteSize;

            var flipJson = apchSpriteJson["flip"].Value<JObject>();
            spriteRenderer.flipX= flipJson["X"].Value<bool>();
            spriteRenderer.flipY = flipJson["Y"].Value<bool>();
        }

        /// <summary>
        /// Returns the largest centered rectangle of the texture whose aspect matches the item's
        /// RectTransform, the grandparent of the renderer. Example: a 200x100 texture in a square
        /// item goes to the else branch, where width = 100*1 = 100 and x = 200/2 - 100/2 = 50,
        /// giving the rect (50, 0, 100, 100).
        /// </summary>
        public static Rect cropSpriteRect([CanBeNull] Texture2D inputTexture,
            SpriteRenderer spriteRenderer)
        {
            var parentRect = (RectTransform) spriteRenderer.transform.parent.parent;
            var targetAspect = parentRect.sizeDelta.x / parentRect.sizeDelta.y;
            var spriteAspect = inputTexture.width * 1f / inputTexture.height;
            Rect returnRect;
            // The target is wider than the image, so the full width is kept and the height is
            // trimmed evenly from top and bottom.
            if (targetAspect > spriteAspect)
            {
                var imageHeight = inputTexture.width / targetAspect;
                var imageWidth = inputTexture.width;
                // height / 2 uses integer division, so an odd height shifts the rect down by half
                // a pixel.
                var calculatedY = inputTexture.height / 2 - imageHeight / 2;
                var cropPosition = new Vector2(0, calculatedY);
                var cropSize = new Vector2(imageWidth, imageHeight);
                returnRect = new Rect(cropPosition, cropSize);
            }
            else
            {
                var imageWidth = inputTexture.height * targetAspect;
                var imageHeight = inputTexture.height;
                var cropPosition = (new Vector2(
                    (inputTexture.width / 2 - imageWidth / 2), 0));
                var cropSize = new Vector2( imageWidth,  imageHeight);
                returnRect = new Rect(cropPosition, cropSize);
            }
            return returnRect;
        }

        /// <summary>
        /// Returns a new targetWidth x targetHeight texture. The source is scaled so that its
        /// tighter side fills the target, and the overflow is cut equally from both ends. Example:
        /// with a 400x200 source and a 100x100 target, the scale is 100/200 = 0.5 and the x offset
        /// is (400 - 200*1) * 0.5 = 100, so the target columns sample source x from 100 to about
        /// 298.
        /// </summary>
        public static Texture2D cropTexture2D(Texture2D source, int targetWidth, int targetHeight)
        {
            var sourceWidth = source.width;
            var sourceHeight = source.height;
            var sourceRatio = (float) sourceWidth / sourceHeight;
            var targetRatio = (float) targetWidth / targetHeight;
            var xOffset = 0;
            var yOffset = 0;
            var scaleFactor = 1f;

            if (sourceRatio > targetRatio)
            {
                //source is wider than target
                scaleFactor = (float) targetHeight / sourceHeight;

                xOffset = (int) ((sourceWidth - sourceHeight * targetRatio) * 0.5f);
            }
            else
            {
                //target is wider than source
                scaleFactor = (float) targetWidth / sourceWidth;

                yOffset = (int) ((sourceHeight - sourceWidth / targetRatio) * 0.5f);
            }

            // The pixel arrays are row-major, so pixel (x, y) is at index x + y * width.
            Color32[] sourcePixels = source.GetPixels32();
            Color32[] croppedPixels = new Color32[targetWidth * targetHeight];

            for (var y = 0; y < targetHeight; y++)
            {
                for (var x = 0; x < targetWidth; x++)
                {
                    // Clamping keeps both the floor and the ceiling of each coordinate inside the
                    // source, so the four neighbour lookups cannot go past the edges.
                    var inputCoords = new Vector2(Mathf.Clamp(xOffset + x / scaleFactor, 0, sourceWidth - 1),
                        Mathf.Clamp(yOffset + y / scaleFactor, 0, sourceHeight - 1));
                    var c00 = sourcePixels[Mathf.FloorToInt(inputCoords.x) + sourceWidth * Mathf.FloorToInt(inputCoords.y)];
                    var c01 = sourcePixels[Mathf.FloorToInt(inputCoords.x) + sourceWidth * Mathf.CeilToInt(inputCoords.y)];
                    var c10 = sourcePixels[Mathf.CeilToInt(inputCoords.x) + sourceWidth * Mathf.FloorToInt(inputCoords.y)];
                    var c11 = sourcePixels[Mathf.CeilToInt(inputCoords.x) + sourceWidth * Mathf.CeilToInt(inputCoords.y)];

                    // The fractional parts of the sample coordinate weight a bilinear blend: first
                    // along y within each column pair, then along x.
                    var weights = new Vector2(Mathf.Repeat(inputCoords.x, 1f), Mathf.Repeat(inputCoords.y, 1f));
                    croppedPixels[x + y * targetWidth] = Color.Lerp(Color.Lerp(c00, c01, weights.y),
                        Color.Lerp(c10, c11, weights.y), weights.x);
                }
            }

            Texture2D output = new Texture2D(targetWidth, targetHeight);
            output.SetPixels32(croppedPixels);
            // Apply(true) also rebuilds mipmaps before the texture is returned.
            output.Apply(true);
            return output;
        }
    }
}
