namespace Torrorex.DataAccess.Models
{
    /// <summary>
    /// هر آلبوم متعلق به یک کتابخانه یا گروه موضوعی می باشد، 
    /// که  صفت آن برابر 4 است
    /// </summary>
    public class Subject
    {
        /// <summary>
        /// شماره گروه
        /// </summary>
         public int Id { get; set; }

        /// <summary>
        /// نام گروه
        /// </summary>
         public string Title { get; set; }
    }
}
