using System;

namespace DeployAgent.Utils
{
    public static class FunctionalHelper
    {
        /// <summary>
        /// Runs action up to tries times until it passes; the last failure is rethrown.
        /// </summary>
        public static void Execute(Action action, int tries)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch
                {
                    if (attempt >= tries)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// The function's result, or defaultValue when it throws.
        /// </summary>
        public static T ResultOrDefault<T>(Func<T> function, T defaultValue)
        {
            try
            {
                return function();
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
