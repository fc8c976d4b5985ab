/*
 * Carries a changed entity and the DbActions value for that change through the MvvmCross
 * messenger. Both are set at construction and exposed read-only.
 */
using MvvmCross.Plugins.Messenger;

namespace Syberex.DataAccess.Messages
{
    public class EntitiyChangedMessage<TEntity> : MvxMessage
    {
        private readonly DbActions _action;
        private readonly TEntity _entity;

        /// <summary>
        /// sender goes to the MvxMessage base.
        /// </summary>
        public EntitiyChangedMessage(object sender, TEntity enity, DbActions action) : base(sender)
        {
            _entity = enity;
            _action = action;
        }

        public TEntity Entity
        {
            get { return _entity; }
        }

        public DbActions Action
        {
            get { return _action; }
        }
    }
}
