using System.Linq;
using System.Web;

using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Membership;

using CommunityServer.Blogs.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.Messages;

using CommunityServer.Components;

namespace CommunityServer.WebServices.Services.Common
{
  public class PostsFactory
  {
    private PostsFactory()
    { }

    /// <summary>
    /// Populates the author info on the passed in post from a UserInfoSerialized
    /// </summary>
    public static Post PopulatePostFromAuthorInfo(Post csPost, UserInfoSerialized author)
    {
      if (author.Id > 0)
      {
        csPost.UserID = author.Id;
        User csUser = Users.GetUser(author.Id, false);
        if (csUser != null)
          csPost.Username = csUser.Username;
      }
      return csPost;
    }

    /// <summary>
    /// returns an AuthorInfoSerialized object that is populated from the passed in CS post.
    /// </summary>
    public static AuthorInfoSerialized GetAuthorInfo(Post csPost, AuthorInfoSerialized authorInfoSerialized)
    {
      authorInfoSerialized.Name = csPost.Username;
      authorInfoSerialized.Id = csPost.UserID;
      authorInfoSerialized.HostAddress = csPost.UserHostAddress;
      authorInfoSerialized.Time = csPost.UserTime;
      return authorInfoSerialized;
    }

    /// <summary>
    /// Sets the author info for a UserInfoSerialized object based on the information from the
    /// passed in CS post.
    /// </summary>
    public static UserInfoSerialized GetUserInfo(Post csPost, UserInfoSerialized userInfoSerialized)
    {
      userInfoSerialized.Username = csPost.Username;
      userInfoSerialized.Id = csPost.UserID;
      
      User csUser = Users.GetUser(csPost.UserID, false);
      
      //non-anonymous users may still return null users... which means that they 
      //exist in the membership provider, but don't exist in the CS user base. 
      if ((csUser != null) && (!csUser.IsAnonymous))
      {
        userInfoSerialized.DisplayName = csUser.DisplayName;
      }

      return userInfoSerialized;
    }
  }
}
