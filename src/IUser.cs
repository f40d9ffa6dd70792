// A user of a social network.
public interface IUser
{
	string Id { get; }
}
