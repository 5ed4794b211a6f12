using System.Text.RegularExpressions;

namespace mitevo.utilities
{
	public static class StringUtils
	{
		/// <summary>
		/// One @ with a name before it and a dotted domain after it, no spaces.
		/// </summary>
		public static bool IsValidEmail(string email)
		{
			return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
		}
	}
}
