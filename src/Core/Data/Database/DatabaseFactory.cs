/*
 * Holds the single IDatabase given at construction and returns that same instance from Current; no
 * database is created or switched here.
 */
namespace Core.Data.Database
{
    public class DatabaseFactory : IDatabaseFactory
    {
        #region Constructors and Destructors

        public DatabaseFactory(IDatabase dataBase)
        {
            this.Database = dataBase;
        }

        #endregion

        #region Properties

        private IDatabase Database { get; set; }

        #endregion

        #region Public Members

        public IDatabase Current
        {
            get
            {
                return this.Database;
            }
        }

        #endregion
    }
}
