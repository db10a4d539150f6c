/// <summary>
/// Body of /user/saveComment.
/// </summary>
public class UserCommentReq
{
	public string comment;

	public UserCommentReq(string comment)
	{
		this.comment = comment;
	}
}
