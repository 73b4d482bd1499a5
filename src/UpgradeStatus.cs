/// <summary>
/// Three named states with explicit values 0, 1 and 2.
/// </summary>
public enum UpgradeStatus {
	Closed = 0,
	Opened = 1,
	Purchased = 2,
}
