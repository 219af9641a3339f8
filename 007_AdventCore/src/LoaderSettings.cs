using System.Collections.Generic;

namespace Advent.Core
{
    /// <summary>
    /// What LoaderManager.Load does: run loaderFunctionsSync in order, then load nextScenes (the
    /// first replaces the current scene, any others are added to it) with transitionType.
    /// </summary>
    public class LoaderSettings
    {
        public string[] nextScenes;
        public List<LoaderStep> loaderFunctionsSync = new List<LoaderStep>();
        public SceneTransitionType transitionType = SceneTransitionType.Fade;
    }
}
