/// <summary>
/// Something picked at random in proportion to its weight.
/// </summary>
public interface IWeighted
{
	float weight { get; }
}
