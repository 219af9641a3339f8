using System;

namespace Advent.Core
{
    /// <summary>
    /// One synchronous step run by LoaderManager before it loads the next scene.
    /// </summary>
    public class LoaderStep
    {
        private readonly Action function;

        public LoaderStep(Action function)
        {
            this.function = function;
        }

        public void Run()
        {
            function?.Invoke();
        }
    }
}
