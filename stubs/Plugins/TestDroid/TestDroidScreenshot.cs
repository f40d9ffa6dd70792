// Stand-in for the TestDroid test-automation screenshot helper: an empty type (src only declares a field of it).
public class TestDroidScreenshot
{
}
