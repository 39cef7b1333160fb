/*
 * String helpers: joining with a delimiter, repeating a character, adding to a trailing number,
 * and reading a property name from a lambda.
 */
using System;
using System.Linq.Expressions;
using System.Text;

namespace Cynerix.iM2.General.Utils
{
	public static class TextUtils
	{
		/// <summary>
		/// Nulls become empty, and the delimiter precedes every optional part: ("a", "-", "b",
		/// null) gives "a-b-".
		/// </summary>
		public static string Concatenate(string target, string delimiter, params string[] optionalParameters)
		{
			var result = new StringBuilder();
			result.Append(target ?? string.Empty);
			if (optionalParameters != null)
				foreach (var optionalParameter in optionalParameters)
					result.Append(delimiter + (optionalParameter ?? string.Empty));
			return result.ToString();
		}

		/// <summary>
		/// A negative count returns the character once; zero returns an empty string.
		/// </summary>
		public static String ComposeString(Char charToUse, Int32 count)
		{
			if (count < 0)
			{
				return charToUse.ToString();
			}
			var builder = new StringBuilder();
			builder.Append(charToUse, count);
			return builder.ToString();
		}

		/// <summary>
		/// Adds count to the trailing digits modulo 10^digits, keeping their width. "AB09".Add(2):
		/// 9+2+100 = 111, mod 100 = 11, giving "AB11". "AB99".Add(1) gives "AB00", and
		/// "AB00".Add(-1) gives "AB99". A string without trailing digits is returned unchanged.
		/// </summary>
		public static string Add(this string value, int count)
		{
			if(count == 0)
			{
				return value;
			}
			var alphanumericChars = new StringBuilder();

			for (int i = value.Length - 1; i >= 0; i--)
			{
				if (!Char.IsDigit(value, i))
					break;
				alphanumericChars.Insert(0, value[i]);
			}
			if(alphanumericChars.Length <= 0)
			{
				return value;
			}
			int factor = (int)Math.Pow(10, alphanumericChars.Length);
			int number = int.Parse(alphanumericChars.ToString());

			number += (count % factor);
			number += factor;
			number %= factor;

			return string.Format("{0}{1:D"+ alphanumericChars.Length.ToString() +"}", value.Substring(0, value.Length - alphanumericChars.Length), number);
		}

		/// <summary>
		/// Returns the name of the Property
		/// 
		/// USAGE:
		/// 
		///     return GetPropertyname(() => this.XConverter);
		///     
		/// return: 
		///     XConverter
		/// 
		/// </summary>
		/// <param name="expression"></param>
		/// <returns></returns>
		public static string GetPropertyname(Expression<Func<object>> expression)
		{
			// Value-type properties are boxed to object, so their body is a conversion wrapping
			// the member access. Anything that is not a member access returns an empty string.
			var unaryExpression = expression.Body as UnaryExpression;
			MemberExpression memberExpression;

			if (unaryExpression != null)
				memberExpression = unaryExpression.Operand as MemberExpression;
			else
				memberExpression = expression.Body as MemberExpression;

			if (memberExpression != null)
				return memberExpression.Member.Name;

			return string.Empty;
		}
	}
}
