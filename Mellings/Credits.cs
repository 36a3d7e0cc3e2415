/*
 * Builds the two text columns of the credits screen once, in the static constructor: one string of
 * role titles and one of matching names, each line ending in a newline, exposed through read-only
 * static properties.
 */
using System.Text;
using System.IO;

public class Credits
{
	static string creditsAuthorString;
	static string creditsRoleString;
	
	public static string CreditsRoleString
	{
		get { return creditsRoleString; }
	}

	public static string CreditsAuthorString
	{
		get { return creditsAuthorString; }
	}

	static Credits()
	{
		StringBuilder sb = new StringBuilder();
		StringWriter sw = new StringWriter(sb);

		// roles
		sw.WriteLine("Lead Programmer / Project Leader");
		sw.WriteLine("Programmer");
		sw.WriteLine("Programmer");
		sw.WriteLine("Level/Splash Screen/Cursor Artist");
		sw.WriteLine("Melling Sprite Artist");
		sw.WriteLine("Icon Artist");
		sw.WriteLine("Music / Sound Effects");
		sw.WriteLine("Level Production Manager");
		sw.WriteLine("Wean Hall Level Design");
		sw.WriteLine("Level Design");
		sw.WriteLine("Playtester");
		sw.WriteLine("Writer");

		// The writer appends to sb, so ToString here captures only the role lines; clearing sb
		// next lets the same writer start the name column empty.
		creditsRoleString = sw.ToString();
		sb.Remove(0, sb.Length);

		// authors
		sw.WriteLine(": Sam Rowan");
		sw.WriteLine(": Pat Kimber");
		sw.WriteLine(": Alex Dorne");
		sw.WriteLine(": Robin Tally");
		sw.WriteLine(": Jamie Fenwick");
		sw.WriteLine(": Casey Holm");
		sw.WriteLine(": Morgan Pryce");
		sw.WriteLine(": Taylor Quill");
		sw.WriteLine(": Jordan Brisk");
		sw.WriteLine(": Riley Sands");
		sw.WriteLine(": Avery Lott");
		sw.WriteLine(": Quinn Barlow");

		// Line i here pairs with line i of the role string, because the credits screen draws both
		// columns from the same y; keep both lists the same length and order.
		creditsAuthorString = sw.ToString();
	}

	private void parent_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
	
	}

	private void parent_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		switch (e.KeyCode)
		{

			default:
				break;
		}
	}
}
