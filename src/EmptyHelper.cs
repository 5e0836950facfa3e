/// <summary>
/// Internal class with no fields and a constructor that does nothing.
/// </summary>
internal class EmptyHelper {
	public EmptyHelper() {
		
	}
}
