/// <summary>
/// The storage inspector lists categories in declaration order; each name, lower-cased, is part
/// of its localisation term.
/// </summary>
public enum CategoryType
{
    Resources,
    Food,
    Materials,
    Goods
}
