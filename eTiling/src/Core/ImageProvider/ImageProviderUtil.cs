/*
 * Checks a dictionary of image providers for a common provider type or a common image capability.
 * Each check returns false for a null or empty dictionary and false as soon as one provider fails.
 * So true means every provider in a non-empty dictionary passes. The capability checks first
 * require the provider to implement the matching interface, then read its CanProvide flag.
 * IsVk3ColorTexture builds on CheckProvideType.
 */
using System.Collections.Generic;

namespace eTiling.Core.ImageProvider
{
    static class ImageProviderUtil
    {
        /// <summary>
        /// Uses the runtime type of each value; a null value fails the is test, so it yields false.
        /// </summary>
        public static bool CheckProvideType<T>(Dictionary<string, IImageProvider> _providers) where T : IImageProvider
        {

            if (_providers == null)
            {
                return false;
            }

            if (_providers.Count == 0)
            {
                return false;
            }

            foreach (var prov in _providers.Values)
            {
                if (prov is T == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only when every provider is a Vk3ImageProvider; the result is the ColorTexture flag of
        /// the first provider enumerated, and the others are not consulted.
        /// </summary>
        public static bool IsVk3ColorTexture(Dictionary<string, IImageProvider> _providers)
        {
            if (CheckProvideType<Vk3ImageProvider>(_providers) == false)
            {
                return false;
            }

            // Returns inside the first iteration; the final return false is reached only if the
            // loop has nothing to enumerate.
            foreach (Vk3ImageProvider prov in _providers.Values)
            {
                return prov.ColorTexture;
            }

            return false;
        }

        /// <summary>
        /// 全画像プロバイダが、色画像を提供できるか
        /// </summary>
        /// <param name="_providers"></param>
        /// <returns></returns>
        public static bool IsColorImageProvides(this Dictionary<string, IImageProvider> _providers)
        {
            if (_providers == null)
            {
                return false;
            }

            if (_providers.Count == 0)
            {
                return false;
            }

            foreach (IImageProvider imageProv in _providers.Values)
            {
                // A provider that does not implement the interface counts the same as one that
                // reports it cannot provide the image.
                IColorImageProvider prov = imageProv as IColorImageProvider;

                if (prov == null)
                {
                    return false;
                }

                if (prov.CanProvideColorImage == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 全画像プロバイダが、色付き光強度画像を提供できるか
        /// </summary>
        /// <param name="_providers"></param>
        /// <returns></returns>
        public static bool IsColorLightImageProvides(Dictionary<string, IImageProvider> _providers)
        {
            if (_providers == null)
            {
                return false;
            }

            if (_providers.Count == 0)
            {
                return false;
            }

            foreach (IImageProvider imageProv in _providers.Values)
            {
                // Same pattern as IsColorImageProvides, using the colored light-intensity
                // interface and flag.
                IColorLightImageProvider prov = imageProv as IColorLightImageProvider;

                if (prov == null)
                {
                    return false;
                }

                if (prov.CanProvideColorLightImage == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 全画像プロバイダが、光強度画像を提供できるか
        /// </summary>
        /// <param name="_providers"></param>
        /// <returns></returns>
        public static bool IsLightImageProvides(Dictionary<string, IImageProvider> _providers)
        {
            if (_providers == null)
            {
                return false;
            }

            if (_providers.Count == 0)
            {
                return false;
            }

            foreach (IImageProvider imageProv in _providers.Values)
            {
                // Same pattern, using the light-intensity interface and flag.
                ILightImageProvider prov = imageProv as ILightImageProvider;

                if (prov == null)
                {
                    return false;
                }

                if (prov.CanProvideLightImage == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 全画像プロバイダが、高さ画像を提供できるか
        /// </summary>
        /// <param name="_providers"></param>
        /// <returns></returns>
        public static bool IsHeightImageProvides(Dictionary<string, IImageProvider> _providers)
        {
            if (_providers == null)
            {
                return false;
            }

            if (_providers.Count == 0)
            {
                return false;
            }

            foreach (IImageProvider imageProv in _providers.Values)
            {
                // Same pattern, using the height interface and flag.
                IHeightImageProvider prov = imageProv as IHeightImageProvider;

                if (prov == null)
                {
                    return false;
                }

                if (prov.CanProvideHeightImage == false)
                {
                    return false;
                }
            }

            return true;
        }

    }
}
