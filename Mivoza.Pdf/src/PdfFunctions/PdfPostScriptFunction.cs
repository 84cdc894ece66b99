/*
 * Evaluates a PDF FunctionType 4 function: the program text is stored as the function's stream. On
 * first Calculate, Parse turns the text into a nested list of numbers, operator names and
 * sub-procedures, which is cached in program until PostScript is set again. Execute runs that list
 * on a stack of doubles seeded with the inputs, and ExecuteOperator applies each operator.
 * Calculate then takes the top values, one per Range pair, clipped to Range. Booleans are
 * represented as 1 and 0 throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// A PostScript calculator function (FunctionType 4): a stream holding a program in a small
	/// subset of PostScript that maps the input values to the output values.
	/// </summary>
	public class PdfPostScriptFunction : PdfFunction
	{
		/// <summary>
		/// Parsed program, built lazily in Calculate and cleared by the PostScript setter so a new
		/// program is re-parsed.
		/// </summary>
		private List<object> program;

		internal PdfPostScriptFunction(PdfCosDictionary dictionary) :
			base(dictionary)
		{
		}

		/// <summary>
		/// Initializes an empty PostScript calculator function.
		/// </summary>
		public PdfPostScriptFunction() :
			base(new PdfCosStream())
		{
			// Creating a stream here lets the PostScript setter cast CosDictionary to a stream.
			this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(4);
		}

		/// <summary>
		/// Gets or sets the program, e.g. "{dup dup dup}" as ASCII bytes.
		/// </summary>
		public byte[] PostScript
		{
			get
			{
				// A function built from a dictionary that is not a stream has no program and gives
				// null.
				PdfCosStream stream = this.CosDictionary as PdfCosStream;
				if (stream == null || stream.InternalStream == null)
				{
					return null;
				}
				MemoryStream ms = new MemoryStream();
				Stream decoded = stream.DecodedStream;
				// Rewinds because the decoded stream may already have been read.
				decoded.Position = 0;
				decoded.CopyTo(ms);
				return ms.ToArray();
			}
			set
			{
				(this.CosDictionary as PdfCosStream).Stream = value;
				program = null;
			}
		}

		public override double[] Calculate(double[] input)
		{
			if (program == null)
			{
				// With no program, the stack is left as the inputs, and the outputs are the top
				// input values.
				byte[] code = PostScript ?? new byte[0];
				int position = 0;
				program = Parse(Encoding.ASCII.GetString(code), ref position);
				// The outer braces enclose the whole program.
				if (program.Count == 1 && program[0] is List<object>)
				{
					program = (List<object>)program[0];
				}
			}
			// Inputs are pushed in order, so the last input is on top.
			List<double> stack = new List<double>(input);
			Execute(program, stack);
			double[] range = this.Range;
			// Takes the top values, one per Range pair, or the whole stack when there is no Range.
			// For example, Range [0 1 0 1] and stack [0.2 0.5 1.4] give [0.5 1].
			int count = range != null ? range.Length / 2 : stack.Count;
			double[] result = new double[count];
			for (int i = 0; i < count; i++)
			{
				int index = stack.Count - count + i;
				// Outputs reaching below the bottom of the stack read as 0.
				double value = index >= 0 ? stack[index] : 0;
				if (range != null)
				{
					value = Math.Max(range[2 * i], Math.Min(range[2 * i + 1], value));
				}
				result[i] = value;
			}
			return result;
		}

		/// <summary>
		/// Reads tokens up to the closing brace of the current procedure; a nested procedure
		/// becomes a List, a number a double, an operator a string.
		/// </summary>
		private static List<object> Parse(string code, ref int position)
		{
			List<object> result = new List<object>();
			while (position < code.Length)
			{
				char c = code[position];
				if (char.IsWhiteSpace(c))
				{
					position++;
				}
				else if (c == '{')
				{
					position++;
					// The nested call shares position, so parsing resumes after the
					// sub-procedure's closing brace.
					result.Add(Parse(code, ref position));
				}
				else if (c == '}')
				{
					position++;
					// A closing brace ends the current level. At the end of the input, the loop
					// returns what was read even if a brace was never closed.
					return result;
				}
				else
				{
					int start = position;
					// A token ends at whitespace or a brace, so "{dup}" splits into a brace, "dup"
					// and a brace.
					while (position < code.Length && !char.IsWhiteSpace(code[position]) && code[position] != '{' && code[position] != '}')
					{
						position++;
					}
					string token = code.Substring(start, position - start);
					double number;
					// Invariant culture makes "0.5" parse the same in every locale. Anything that
					// is not a number, such as "true" or "dup", stays an operator name.
					if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					{
						result.Add(number);
					}
					else
					{
						result.Add(token);
					}
				}
			}
			return result;
		}

		private static void Execute(List<object> procedure, List<double> stack)
		{
			for (int i = 0; i < procedure.Count; i++)
			{
				object item = procedure[i];
				if (item is double)
				{
					stack.Add((double)item);
					continue;
				}
				if (item is List<object>)
				{
					// A procedure is an operand of the following if / ifelse.
					List<object> first = (List<object>)item;
					// A procedure followed by "if" pops a condition, and any non-zero value runs
					// it.
					if (i + 1 < procedure.Count && procedure[i + 1] as string == "if")
					{
						if (Pop(stack) != 0) Execute(first, stack);
						i++;
					}
					else if (i + 2 < procedure.Count && procedure[i + 1] is List<object> && procedure[i + 2] as string == "ifelse")
					{
						// For ifelse, the first procedure runs when the popped condition is
						// non-zero, and the second otherwise. Advancing by 2 skips the second
						// procedure and the operator.
						Execute(Pop(stack) != 0 ? first : (List<object>)procedure[i + 1], stack);
						i += 2;
					}
					// A procedure not followed by if or ifelse is passed over without running.
					continue;
				}
				ExecuteOperator((string)item, stack);
			}
		}

		private static double Pop(List<double> stack)
		{
			// An empty stack makes the list indexer throw ArgumentOutOfRangeException.
			double value = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			return value;
		}

		private static double Bool(bool value)
		{
			return value ? 1 : 0;
		}

		/// <summary>
		/// An operator name not listed here leaves the stack unchanged.
		/// </summary>
		private static void ExecuteOperator(string op, List<double> stack)
		{
			double a, b;
			switch (op)
			{
				case "add": b = Pop(stack); a = Pop(stack); stack.Add(a + b); break;
				case "sub": b = Pop(stack); a = Pop(stack); stack.Add(a - b); break;
				case "mul": b = Pop(stack); a = Pop(stack); stack.Add(a * b); break;
				// Division by zero gives 0 instead of infinity, and the same holds for idiv and
				// mod.
				case "div": b = Pop(stack); a = Pop(stack); stack.Add(b == 0 ? 0 : a / b); break;
				case "idiv": b = Pop(stack); a = Pop(stack); stack.Add(b == 0 ? 0 : Math.Truncate(a / b)); break;
				case "mod": b = Pop(stack); a = Pop(stack); stack.Add(b == 0 ? 0 : a % b); break;
				case "neg": stack.Add(-Pop(stack)); break;
				case "abs": stack.Add(Math.Abs(Pop(stack))); break;
				case "ceiling": stack.Add(Math.Ceiling(Pop(stack))); break;
				case "floor": stack.Add(Math.Floor(Pop(stack))); break;
				// Rounds half up: 2.5 gives 3 and -2.5 gives -2.
				case "round": stack.Add(Math.Floor(Pop(stack) + 0.5)); break;
				case "truncate": case "cvi": stack.Add(Math.Truncate(Pop(stack))); break;
				// Every value is already a double, so cvr has nothing to convert.
				case "cvr": break;
				case "sqrt": stack.Add(Math.Sqrt(Pop(stack))); break;
				// Angles are in degrees: 90 sin gives 1.
				case "sin": stack.Add(Math.Sin(Pop(stack) * Math.PI / 180)); break;
				case "cos": stack.Add(Math.Cos(Pop(stack) * Math.PI / 180)); break;
				// Arguments are numerator then denominator, and the result is moved into 0 to 360:
				// -1 1 atan gives -45, stored as 315.
				case "atan": b = Pop(stack); a = Pop(stack); a = Math.Atan2(a, b) * 180 / Math.PI; stack.Add(a < 0 ? a + 360 : a); break;
				case "exp": b = Pop(stack); a = Pop(stack); stack.Add(Math.Pow(a, b)); break;
				case "ln": stack.Add(Math.Log(Pop(stack))); break;
				case "log": stack.Add(Math.Log10(Pop(stack))); break;
				case "eq": b = Pop(stack); a = Pop(stack); stack.Add(Bool(a == b)); break;
				case "ne": b = Pop(stack); a = Pop(stack); stack.Add(Bool(a != b)); break;
				case "gt": b = Pop(stack); a = Pop(stack); stack.Add(Bool(a > b)); break;
				case "ge": b = Pop(stack); a = Pop(stack); stack.Add(Bool(a >= b)); break;
				case "lt": b = Pop(stack); a = Pop(stack); stack.Add(Bool(a < b)); break;
				case "le": b = Pop(stack); a = Pop(stack); stack.Add(Bool(a <= b)); break;
				case "and": b = Pop(stack); a = Pop(stack); stack.Add((long)a & (long)b); break;
				case "or": b = Pop(stack); a = Pop(stack); stack.Add((long)a | (long)b); break;
				case "xor": b = Pop(stack); a = Pop(stack); stack.Add((long)a ^ (long)b); break;
				// 0 and 1 are treated as booleans. Other values are complemented bitwise, so 5
				// gives -6.
				case "not": a = Pop(stack); stack.Add(a == 0 ? 1 : (a == 1 ? 0 : ~(long)a)); break;
				// A positive shift goes left and a negative one goes right: 1 3 bitshift gives 8,
				// and 8 -2 bitshift gives 2.
				case "bitshift": b = Pop(stack); a = Pop(stack); stack.Add(b >= 0 ? (long)a << (int)b : (long)a >> (int)-b); break;
				case "true": stack.Add(1); break;
				case "false": stack.Add(0); break;
				case "pop": Pop(stack); break;
				case "dup": stack.Add(stack[stack.Count - 1]); break;
				case "exch": b = Pop(stack); a = Pop(stack); stack.Add(b); stack.Add(a); break;
				case "copy":
					{
						// The count is popped first. For example, [a b c] 2 copy gives [a b c b
						// c].
						int n = (int)Pop(stack);
						int start = stack.Count - n;
						for (int i = 0; i < n; i++) stack.Add(stack[start + i]);
						break;
					}
				// The index is popped before counting from the new top, so [a b c] 1 index pushes
				// b.
				case "index": stack.Add(stack[stack.Count - 1 - (int)Pop(stack)]); break;
				case "roll":
					{
						int j = (int)Pop(stack);
						int n = (int)Pop(stack);
						if (n <= 0) break;
						int start = stack.Count - n;
						double[] items = stack.GetRange(start, n).ToArray();
						for (int i = 0; i < n; i++)
						{
							// The double modulo keeps negative shifts in range. [a b c] 3 1 roll
							// gives [c a b], and 3 -1 roll gives [b c a].
							stack[start + (((i + j) % n) + n) % n] = items[i];
						}
						break;
					}
			}
		}
	}
}
