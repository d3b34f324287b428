using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace ObvoLin.DialogSystem {
    public static class Tools {

        public static byte HexToByte(string hex) {
            // Hex digits are parsed without a prefix. Input above FF throws an OverflowException,
            // and bad digits throw a FormatException.
            return byte.Parse(hex, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Determines whether the specified object is a number.
        /// </summary>
        /// <returns><c>true</c> if the specified object is a number; otherwise, <c>false</c>.</returns>
        public static bool IsNumber(object o) {
            // Only int, float and double count, so long, decimal or short return false.
            return o is int || o is float || o is double;
        }

        public static int StringToInt(string s) {
            return Tools.ToInt(s);
        }

        public static float StringToFloat(string s) {
            return Tools.ToFloat(s);
        }

        /// <summary>
        /// Converts the given string to a bool if possible.
        /// </summary>
        public static bool StringToBool(string s) {
            // Only "true", in any case, gives true. Null, "1", "yes" or anything else gives false.
            return String.Compare(s, "True", StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static bool IsStringNullOrEmptyOrWhitespace(string s) {
            // Trim also catches strings made only of whitespace, and the first test runs before
            // Trim so null never reaches it.
            return String.IsNullOrEmpty(s) || String.IsNullOrEmpty(s.Trim());
        }

        /// <summary>
        /// Converts the given string into an int, or 0.
        /// </summary>
        public static int ToInt(string s) {
            int r;
            // Parsing uses the current culture, and null, bad input or overflow all give 0, so a
            // real 0 cannot be told apart from a failure.
            return int.TryParse(s, out r) ? r : 0;
        }

        /// <summary>
        /// Converts the given string into a float, or 0f.
        /// </summary>
        public static float ToFloat(string s) {
            float r;
            // The invariant culture means "1.5" parses the same everywhere. Because Any includes
            // thousands separators, "1,500" gives 1500, and failure gives 0.
            return float.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out r) ? r : 0f;
        }

        public static MethodInfo GetMethodInfo(Expression<Action> expression) {
            return GetMethodInfo((LambdaExpression)expression);
        }

        public static MethodInfo GetMethodInfo<T>(Expression<Action<T>> expression) {
            return GetMethodInfo((LambdaExpression)expression);
        }

        public static MethodInfo GetMethodInfo<T, TResult>(Expression<Func<T, TResult>> expression) {
            return GetMethodInfo((LambdaExpression)expression);
        }

        public static MethodInfo GetMethodInfo(LambdaExpression expression) {
            // Only a body that is a direct method call is accepted. For example, () => Foo()
            // works, but a property access or cast throws below.
            var methodCallExpression = expression.Body as MethodCallExpression;

            if (methodCallExpression == null) {
                throw new ArgumentException("Invalid Expression. Expression should consist of a Method call only.");
            }

            return methodCallExpression.Method;
        }
    }
}
