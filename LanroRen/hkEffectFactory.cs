using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// This class creates common effects.
    /// </summary>
    public class hkEffectFactory
    {
        /// <summary>
        /// Builds a hkgPostEffect that uses the post_bloom.fx effect.
        /// </summary>
        /// <param name="context">The display context in which the effect will be used.</param>
        /// <returns>The built effect.</returns>
        public static hkgPostEffectCLR BuildBloom(hkgDisplayContextCLR context)
        {
            String filename = GetEffectFilename("post_bloom.fx");

            // When the .fx file is not found, null is returned, so callers must check for null
            // before use.
            if( String.IsNullOrEmpty(filename) )
            {
                return null;
            }

            hkgPostEffectCLR effect = new hkgPostEffectCLR(context);
            effect.realizeFromFile(filename);

            float sceneIntensity = 1.0f;
            float glowIntensity = 0.1f;
            float highlightThreshold = 0.996f;
            float highlightIntensity = 2.0f;
            float blurWidth = 2.0f;

            // Each name must match a parameter declared in post_bloom.fx.
            effect.setFloatInputByName("SceneIntensity", sceneIntensity);
            effect.setFloatInputByName("GlowIntensity", glowIntensity);
            effect.setFloatInputByName("HighlightThreshold", highlightThreshold);
            effect.setFloatInputByName("HighlightIntensity", highlightIntensity);
            effect.setFloatInputByName("BlurWidth", blurWidth);

            return effect;
        }       

        /// <summary>
        /// Builds a hkgPostEffect that uses the post_dof.fx effect.
        /// </summary>
        /// <param name="context">The display context in which the effect will be used.</param>
        /// <returns>The built effect.</returns>
        public static hkgPostEffectCLR BuildDepthOfField(hkgDisplayContextCLR context)
        {
            String filename = GetEffectFilename("post_dof.fx");

            if( String.IsNullOrEmpty(filename) )
            {
                return null;
            }

            hkgPostEffectCLR effect = new hkgPostEffectCLR(context);
            effect.realizeFromFile(filename);

            // Fixed starting values. UpdateDepthOfField replaces the first three from a camera,
            // and the far blur limit keeps this value.
            float focalPlaneDistance = 1.0f;
            float nearBlurPlaneDistance = 0.25f;
            float farBlurPlaneDistance = 10.0f;
            float farBlurLimit = 0.75f;

            effect.setFloatInputByName("g_fFocalPlaneDistance", focalPlaneDistance);
            effect.setFloatInputByName("g_fNearBlurPlaneDistance", nearBlurPlaneDistance);
            effect.setFloatInputByName("g_fFarBlurPlaneDistance", farBlurPlaneDistance);
            effect.setFloatInputByName("g_fFarBlurLimit", farBlurLimit);

            return effect;
        }

        /// <summary>
        /// Calculates the appropriate focal plane distance, near blur plane distance, and far blur plane distance
        /// from a given hkgCamera.  These numbers are chosen to create an effect where the hkgCamera's "to"
        /// point is in focus. 
        /// </summary>
        /// <param name="effect">The hkgPostEffect to update.</param>
        /// <param name="camera">The hkgCamera used to calculate focal plane distance, near blur plane distance, and far blur plane distance.</param>
        public static void UpdateDepthOfField(hkgPostEffectCLR effect, hkgCameraCLR camera)
        {
            hkgVector3CLR temp = new hkgVector3CLR();
            // Only the length of this vector is used, so the order of subtraction does not matter.
            // If from equals to, all three distances are zero.
            temp.setSub(camera.getFrom(), camera.getTo());
            float dist = temp.len();

            // For the default camera, dist ≈ 17.32, so the near blur plane ≈ 0.173 and the far
            // blur plane ≈ 173.2.
            float nearDist = dist * 0.01f;
            float farDist = dist * 10.0f;

            effect.setFloatInputByName("g_fFocalPlaneDistance", dist);
            effect.setFloatInputByName("g_fNearBlurPlaneDistance", nearDist);
            effect.setFloatInputByName("g_fFarBlurPlaneDistance", farDist);
        }

        /// <summary>
        /// Builds a hkgPostEffect that uses the post_ssao.fx effect.
        /// </summary>
        /// <param name="context">The display context in which the effect will be used.</param>
        /// <returns>The built effect.</returns>
        public static hkgPostEffectCLR BuildScreenSpaceAmbientOcclusion(hkgDisplayContextCLR context)
        {
            String filename = GetEffectFilename("post_ssao.fx");

            if( String.IsNullOrEmpty(filename) )
            {
                return null;
            }

            hkgPostEffectCLR effect = new hkgPostEffectCLR(context);
            effect.realizeFromFile(filename);

            float g_Rad =               0.02f;
            float g_RangeMin =          0.0f;
            float g_RangeMax =          0.8f;
            float g_BlurWidth =         2f;
            float g_DepthDiffLimit =    5f;
            float g_BlurDepthLimit =    5f;
            float g_LightenLimit =      0.8f;
            float SceneScale =          0.9f;

            effect.setFloatInputByName("g_rad", g_Rad);
            effect.setFloatInputByName("BlurWidth", g_BlurWidth);
            effect.setFloatInputByName("g_rangeMin", g_RangeMin);
            effect.setFloatInputByName("g_rangeMax", g_RangeMax);
            effect.setFloatInputByName("g_ssaoDepthDiffLimit", g_DepthDiffLimit);
            effect.setFloatInputByName("g_blurDepthLimit", g_BlurDepthLimit);
            effect.setFloatInputByName("g_ssaoLightenLimit", g_LightenLimit);
            effect.setFloatInputByName("SceneScale", SceneScale);

            hkgVector3CLR g_FogParams = new hkgVector3CLR();
            effect.setFloatInputByName("g_iFogParams", g_FogParams);
            
            return effect;
        }

        /// <summary>
        /// Retrieves the file names from /Demo/Demos/Resources/Common/Graphics/Effects directory or the /WIN/Shaders/Effects/ directory.
        /// </summary>
        /// <param name="filename">The filename of the FX file to look for.</param>
        /// <returns>The full path of the file if it is found, otherwise an empty string.</returns>
        protected static string GetEffectFilename(string filename)
        {
            // The demo resources tree is checked first and the shaders tree second, both relative
            // to the executable's folder. The first file found wins.
            string assetsFilename = Path.GetFullPath(Path.GetDirectoryName(Application.ExecutablePath) + "../../../../../../../Demo/Demos/Resources/Common/Graphics/Effects/" + filename);

            if (File.Exists(assetsFilename))
            {
                return assetsFilename;
            }

            string effectsFilename = Path.GetFullPath(Path.GetDirectoryName(Application.ExecutablePath) + "../../../Shaders/Effects/" + filename);
            if (File.Exists(effectsFilename))
            {
                return effectsFilename;
            }

            // An empty string means the file was not found, and each Build method turns that into
            // a null effect.
            return String.Empty;
        }
    }
}
