/// <summary>
/// Interface giving an item previous and next links of type T.
/// </summary>
public interface IEZLinkedListItem<T>
{
	T prev { get; set; }
	T next { get; set; }
}
