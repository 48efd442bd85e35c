/// <summary>
/// An item picked at random by WeightUtil: by weight, preferring the items played the least.
/// </summary>
public interface IWeighted
{
    int ItemWeight();

    ushort ItemPlayCount();
}
