// Stand-in for the BlogML library's small shared types (namespace BlogML): post types, the blog
// extended-property names and their value enums, and the key/value pair the blog's extended
// properties are read as.
namespace BlogML
{
    public enum BlogPostTypes
    {
        Normal = 1,
        Article = 2,
        // The older name of Article.
        ArticleAspx = Article
    }

    /// <summary>Which comments get through without moderation (1 = none, 2 = moderated, 3 = all).</summary>
    public enum CommentModerationTypes
    {
        None = 1,
        Moderated = 2,
        All = 3,
        // The same values under the names of the other reader.
        ModerateAll = None,
        ModerateAnonymous = Moderated,
        ModerateNone = All
    }

    /// <summary>Whether trackbacks are sent (1 = send, 2 = don't send).</summary>
    public enum SendTrackbackTypes
    {
        Auto = 1,
        Default = 2,
        SendEveryTime = Auto,
        DoNotSend = Default
    }

    /// <summary>Names of the blog's extended properties.</summary>
    public static class BlogMLBlogExtendedProperties
    {
        public const string CommentModeration = "CommentModeration";
        public const string EnableSendingTrackbacks = "SendTrackback";
    }

    public class Pair<TKey, TValue>
    {
        public Pair() { }

        public Pair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }
}
