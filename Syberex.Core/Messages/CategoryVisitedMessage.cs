namespace Syberex.Core.Messages
{
    using MvvmCross.Plugins.Messenger;

    /// <summary>
    /// Messenger payload announcing that the category with the given id was visited.
    /// </summary>
    public class CategoryVisitedMessage: MvxMessage
    {
        public CategoryVisitedMessage(object sender, int categoryId) : base(sender)
        {
            CategoryId = categoryId;
        }

        public int CategoryId { get; set; }

    }
}
