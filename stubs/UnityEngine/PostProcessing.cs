// Stand-in for Unity's post-processing package: the behaviour and its profile are plain state.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : Object
    {
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public BloomModel bloom = new BloomModel();
    }

    [Serializable]
    public class PostProcessingModel
    {
        public bool enabled { get; set; }
    }

    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        public struct BasicSettings
        {
            public float postExposure;
        }

        public struct Settings
        {
            public BasicSettings basic;
        }

        public Settings settings { get; set; }
    }

    /// <summary>
    /// Only the enabled flag here. The package's bloom model also carries its own settings.
    /// </summary>
    [Serializable]
    public class BloomModel : PostProcessingModel { }
}
