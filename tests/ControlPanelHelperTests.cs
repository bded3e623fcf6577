/*
 * Runs ControlPanelHelper.exe through Program.Run and checks its output: SampleApplet's OnOpen
 * line when that type is named, and nothing when no argument or an unknown type is given.
 */
using System;
using Xunit;

namespace Tests
{
	/// <summary>The applet that ControlPanelHelper is pointed at.</summary>
	public class SampleApplet
	{
		public void OnOpen()
		{
			Console.WriteLine("OnOpen called");
		}
	}

	public class ControlPanelHelperTests
	{
		[Fact]
		public void CallsOnOpenOfTheNamedType()
		{
			// The single argument joins the assembly path and the full type name with a comma.
			string output = Program.Run("ControlPanelHelper.exe", typeof(SampleApplet).Assembly.Location + "," + typeof(SampleApplet).FullName);
			Assert.Equal("OnOpen called", output.Trim());
		}

		[Fact]
		public void ExitsQuietlyWithNoArgumentOrAnUnknownType()
		{
			Assert.Equal("", Program.Run("ControlPanelHelper.exe"));
			Assert.Equal("", Program.Run("ControlPanelHelper.exe", typeof(SampleApplet).Assembly.Location + ",Tests.NoSuchType"));
		}
	}
}
