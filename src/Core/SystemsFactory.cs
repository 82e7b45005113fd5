/*
 * Keeps the ISystems given to the constructor and returns that same instance from Current.
 */
using Core.Services;

namespace Core
{
    public class SystemsFactory : ISystemsFactory
    {
        public SystemsFactory(ISystems systems)
        {
            Systems = systems;
        }

        private ISystems Systems { get; set; }

        #region ISystemsFactory Members

        public ISystems Current
        {
            get { return Systems; }
        }

        #endregion
    }
}
