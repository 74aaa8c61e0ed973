// Stand-in for the UnbiasedTime plugin (not the real library): a clock singleton whose Now() gives the device's local time (no correction for a changed device clock).
using System;

public class UnbiasedTime
{
	static UnbiasedTime s_instance;

	public static UnbiasedTime Instance
	{
		get
		{
			if (s_instance == null) s_instance = new UnbiasedTime();
			return s_instance;
		}
	}

	/// <summary>The current local time.</summary>
	public DateTime Now()
	{
		return DateTime.Now;
	}
}
