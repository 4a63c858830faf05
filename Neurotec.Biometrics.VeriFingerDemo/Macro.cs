using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	/// <summary>
	/// Represents object that executes macros.
	/// </summary>
	public class Macro
	{
		/// <summary>
		/// Represents collection of <c cref="MacroItem">MacroItem</c>
		/// </summary>
		public class MacroItemCollection : ICollection<MacroItem>
		{
			private List<MacroItem> items;

			internal MacroItemCollection()
			{
				items = new List<MacroItem>();
			}

			#region ICollection<MacroItem> Members

			/// <summary>
			/// Adds an item to the collection.
			/// </summary>
			/// <param name="item">
			/// The object to add to the collection.
			/// </param>
			public void Add(MacroItem item)
			{
				if (item == null) throw new ArgumentNullException("item");

				int i = 0;
				int comparison;
				foreach (MacroItem nextItem in items)
				{
					// Add keeps items sorted by ordinal CompareTo on Name and rejects an exact
					// name match. The insert point is the first item whose name sorts after the
					// new one.
					comparison = nextItem.Name.CompareTo(item.Name);
					if (comparison == 0) throw new ArgumentException("Item with the same name already exists", "item");
					// Because the list is sorted, the scan can stop at the first larger name. Any
					// duplicate would have appeared before that point.
					if (comparison > 0) break;
					i++;
				}
				items.Insert(i, item);
			}

			/// <summary>
			/// Returns iterator that can be used to iterate through all
			/// objects in the collection.
			/// </summary>
			/// <returns>
			/// An iterator that can be used to iterate through all objects in the collection.
			/// </returns>
			public IEnumerator<MacroItem> GetEnumerator()
			{
				return items.GetEnumerator();
			}

			/// <summary>
			/// Removes all items from the collection.
			/// </summary>
			public void Clear()
			{
				items.Clear();
			}

			/// <summary>
			/// Determines whether an object is a member of the collection.
			/// </summary>
			/// <param name="item">
			/// The object to find in the collection.
			/// </param>
			/// <returns>
			/// <c>true</c> if object is found in the collection; otherwise, <c>false</c>.
			/// </returns>
			public bool Contains(MacroItem item)
			{
				return items.Contains(item);
			}

			/// <summary>
			/// Copies the entire collection to a compatible one-dimensional array.
			/// </summary>
			/// <param name="array">
			/// The one-dimensional array that is the destination of the elements copied
			/// from the collection.
			/// </param>
			/// <param name="arrayIndex">
			/// The zero-based index in <paramref name="array"/> at which copying begins.
			/// </param>
			/// <exception cref="ArgumentNullException">
			/// <paramref name="array"/> is <c>null</c>.
			/// </exception>
			/// <exception cref="ArgumentOutOfRangeException">
			/// <paramref name="arrayIndex"/> is less than zero or <paramref name="arrayIndex"/>
			/// is greater than the length of the <paramref name="array"/>.
			/// </exception>
			/// <exception cref="ArgumentException">
			/// The number of elements in the collection is greater than the available
			/// space from <paramref name="arrayIndex"/> to the end of the destination
			/// <paramref name="array"/>.
			/// </exception>
			public void CopyTo(MacroItem[] array, int arrayIndex)
			{
				items.CopyTo(array, arrayIndex);
			}

			/// <summary>
			/// Gets count of items contained in the collection.
			/// </summary>
			/// <value>
			/// The number of objects contained in the collection.
			/// </value>
			public int Count
			{
				get
				{
					return items.Count;
				}
			}

			bool ICollection<MacroItem>.IsReadOnly
			{
				get
				{
					return false;
				}
			}

			/// <summary>
			/// Removes the first occurrence of an item from the collection.
			/// </summary>
			/// <param name="item">
			/// The object to remove from the collection.
			/// </param>
			/// <returns>
			/// <c>true</c> if object was successfully rempoved from the collection;
			/// otherwise, <c>false</c>. This method also returns <c>false</c> if item
			/// was not found in the original collection.
			/// </returns>
			public bool Remove(MacroItem item)
			{
				return items.Remove(item);
			}

			/// <summary>
			/// Returns iterator that can be used to iterate through all
			/// objects in the collection.
			/// </summary>
			/// <returns>
			/// An iterator that can be used to iterate through all objects in the collection.
			/// </returns>
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion

			/// <summary>
			/// Determines the index of a specific item in the collection.
			/// </summary>
			/// <param name="item">
			/// The object to locate in the collection.
			/// </param>
			/// <returns>
			/// The index of item if found in the list; otherwise, -1.
			/// </returns>
			public int IndexOf(MacroItem item)
			{
				return items.IndexOf(item);
			}

			/// <summary>
			/// Removes the collection item at the specified index.
			/// </summary>
			/// <param name="index">
			/// The zero-based index of the element to remove from the collection.
			/// </param>
			/// <exception cref="ArgumentOutOfRangeException">
			/// <paramref name="index"/> is less than zero.
			/// -or-
			/// <paramref name="index"/> is equal to or greater than <see
			/// cref="Count"/>.
			/// </exception>
			public void RemoveAt(int index)
			{
				items.RemoveAt(index);
			}

			/// <summary>
			/// Gets <c cref="MacroItem">MacroItem</c> at specified index
			/// </summary>
			/// <param name="index">Index of <c cref="MacroItem">MacroItem</c></param>
			/// <returns><c cref="MacroItem">MacroItem</c> at specified index</returns>
			public MacroItem this[int index]
			{
				get
				{
					return items[index];
				}
			}

			/// <summary>
			/// Gets <c cref="MacroItem">MacroItem</c> item with specified name
			/// </summary>
			/// <param name="name">Name of the <c cref="MacroItem">MacroItem</c></param>
			/// <returns><c cref="MacroItem">MacroItem</c> with specified name if one exists; otherwise <c cref="MacroItem">MacroItem</c>.<b>null</b></returns>
			public MacroItem this[string name]
			{
				get
				{
					foreach (MacroItem item in items)
					{
						if (item.Name == name)
						{
							return item;
						}
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Represents collection of <c cref="MacroVariable">MacroVariable</c>
		/// </summary>
		public class MacroVariableCollection : ICollection<MacroVariable>
		{
			private Macro macro;

			internal MacroVariableCollection(Macro macro)
			{
				if (macro == null) throw new ArgumentNullException("macro");

				this.macro = macro;
			}

			#region ICollection<MacroVariable> Members

			/// <summary>
			/// Adds an item to the collection.
			/// </summary>
			/// <param name="item">
			/// The object to add to the collection.
			/// </param>
			public void Add(MacroVariable item)
			{
				// Variables and functions share Macro.items, so a variable and a function cannot
				// have the same name. A null item is rejected by MacroItemCollection.Add.
				macro.items.Add(item);
			}

			public IEnumerator<MacroVariable> GetEnumerator()
			{
				return new MacroVariableCollectionEnumerator(macro.items.GetEnumerator());
			}

			private class MacroVariableCollectionEnumerator : IEnumerator<MacroVariable>
			{
				private IEnumerator<MacroItem> enumerator;

				public MacroVariableCollectionEnumerator(IEnumerator<MacroItem> enumerator)
				{
					if (enumerator == null) throw new ArgumentNullException("enumerator");

					this.enumerator = enumerator;
				}

				#region IEnumerator<MacroVariable> Members

				object System.Collections.IEnumerator.Current
				{
					get
					{
						return Current;
					}
				}

				/// <summary>
				/// Skips items that are not variables. Returns false once the shared list runs out.
				/// </summary>
				public bool MoveNext()
				{
					do
					{
						if (!enumerator.MoveNext()) return false;
					}
					while (!(enumerator.Current is MacroVariable));
					return true;
				}

				public void Reset()
				{
					enumerator.Reset();
				}

				public MacroVariable Current
				{
					get
					{
						return (MacroVariable)enumerator.Current;
					}
				}

				#endregion

				#region IDisposable Members

				public void Dispose()
				{
				}

				#endregion
			}

			/// <summary>
			/// Removes all items from the collection.
			/// </summary>
			public void Clear()
			{
				// Runs backwards so RemoveAt does not shift the indexes still to be visited.
				// Functions in the shared list are kept.
				for (int i = macro.items.Count - 1; i >= 0; i--)
				{
					if (macro.items[i] is MacroVariable)
					{
						macro.items.RemoveAt(i);
					}
				}
			}

			/// <summary>
			/// Determines whether an object is a member of the collection.
			/// </summary>
			/// <param name="item">
			/// The object to find in the collection.
			/// </param>
			/// <returns>
			/// <c>true</c> if object is found in the collection; otherwise, <c>false</c>.
			/// </returns>
			public bool Contains(MacroVariable item)
			{
				return macro.items.Contains(item);
			}

			/// <summary>
			/// Copies the entire collection to a compatible one-dimensional array.
			/// </summary>
			/// <param name="array">
			/// The one-dimensional array that is the destination of the elements copied
			/// from the collection.
			/// </param>
			/// <param name="arrayIndex">
			/// The zero-based index in <paramref name="array"/> at which copying begins.
			/// </param>
			/// <exception cref="ArgumentNullException">
			/// <paramref name="array"/> is <c>null</c>.
			/// </exception>
			/// <exception cref="ArgumentOutOfRangeException">
			/// <paramref name="arrayIndex"/> is less than zero or <paramref name="arrayIndex"/>
			/// is greater than the length of the <paramref name="array"/>.
			/// </exception>
			/// <exception cref="ArgumentException">
			/// The number of elements in the collection is greater than the available
			/// space from <paramref name="arrayIndex"/> to the end of the destination
			/// <paramref name="array"/>.
			/// </exception>
			public void CopyTo(MacroVariable[] array, int arrayIndex)
			{
				if (array == null) throw new ArgumentNullException("array");
				if (arrayIndex < 0) throw new ArgumentException("Array index is less than zero", "arrayIndex");

				foreach (MacroItem item in macro.items)
				{
					if (item is MacroVariable)
					{
						// Checked before each write, so the array may already be partly filled
						// when this exception is thrown.
						if (arrayIndex >= array.Length) throw new ArgumentException("Array index plus number of items is greater than length of the array");
						array[arrayIndex++] = (MacroVariable)item;
					}
				}
			}

			/// <summary>
			/// Gets count of items contained in the collection.
			/// </summary>
			/// <value>
			/// The number of objects contained in the collection.
			/// </value>
			public int Count
			{
				get
				{
					int count = 0;
					foreach (MacroItem item in macro.items)
					{
						if (item is MacroVariable) count++;
					}
					return count;
				}
			}

			bool ICollection<MacroVariable>.IsReadOnly
			{
				get
				{
					return false;
				}
			}

			/// <summary>
			/// Removes the first occurrence of an item from the collection.
			/// </summary>
			/// <param name="item">
			/// The object to remove from the collection.
			/// </param>
			/// <returns>
			/// <c>true</c> if object was successfully rempoved from the collection;
			/// otherwise, <c>false</c>. This method also returns <c>false</c> if item
			/// was not found in the original collection.
			/// </returns>
			public bool Remove(MacroVariable item)
			{
				return macro.items.Remove(item);
			}

			/// <summary>
			/// Returns iterator that can be used to iterate through all
			/// objects in the collection.
			/// </summary>
			/// <returns>
			/// An iterator that can be used to iterate through all objects in the collection.
			/// </returns>
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			/// <summary>
			/// Gets <c cref="MacroVariable">MacroVariable</c> item with specified name
			/// </summary>
			/// <param name="name">Name of the <c cref="MacroVariable">MacroVariable</c></param>
			/// <returns><c cref="MacroVariable">MacroVariable</c> with specified name if one exists; otherwise <c cref="MacroVariable">MacroVariable</c>.<b>null</b></returns>
			public MacroVariable this[string name]
			{
				get
				{
					foreach (MacroItem item in macro.items)
					{
						if (item is MacroVariable && item.Name == name)
						{
							return (MacroVariable)item;
						}
					}
					return null;
				}
			}

			#endregion
		}

		/// <summary>
		/// Represents collection of <c cref="MacroFunction">MacroFunction</c>
		/// </summary>
		public class MacroFunctionCollection : ICollection<MacroFunction>
		{
			private Macro macro;

			internal MacroFunctionCollection(Macro macro)
			{
				if (macro == null) throw new ArgumentNullException("macro");

				this.macro = macro;
			}

			#region ICollection<MacroFunction> Members

			/// <summary>
			/// Adds an item to the collection.
			/// </summary>
			/// <param name="item">
			/// The object to add to the collection.
			/// </param>
			public void Add(MacroFunction item)
			{
				macro.items.Add(item);
			}

			public IEnumerator<MacroFunction> GetEnumerator()
			{
				return new MacroFunctionCollectionEnumerator(macro.items.GetEnumerator());
			}

			private class MacroFunctionCollectionEnumerator : IEnumerator<MacroFunction>
			{
				private IEnumerator<MacroItem> enumerator;

				public MacroFunctionCollectionEnumerator(IEnumerator<MacroItem> enumerator)
				{
					if (enumerator == null) throw new ArgumentNullException("enumerator");

					this.enumerator = enumerator;
				}

				#region IEnumerator<MacroFunction> Members

				object System.Collections.IEnumerator.Current
				{
					get
					{
						return Current;
					}
				}

				public bool MoveNext()
				{
					do
					{
						if (!enumerator.MoveNext()) return false;
					}
					while (!(enumerator.Current is MacroFunction));
					return true;
				}

				public void Reset()
				{
					enumerator.Reset();
				}

				public MacroFunction Current
				{
					get
					{
						return (MacroFunction)enumerator.Current;
					}
				}

				#endregion

				#region IDisposable Members

				public void Dispose()
				{
				}

				#endregion
			}

			/// <summary>
			/// Removes all items from the collection.
			/// </summary>
			public void Clear()
			{
				for (int i = macro.items.Count - 1; i >= 0; i--)
				{
					if (macro.items[i] is MacroFunction)
					{
						macro.items.RemoveAt(i);
					}
				}
			}

			/// <summary>
			/// Determines whether an object is a member of the collection.
			/// </summary>
			/// <param name="item">
			/// The object to find in the collection.
			/// </param>
			/// <returns>
			/// <c>true</c> if object is found in the collection; otherwise, <c>false</c>.
			/// </returns>
			public bool Contains(MacroFunction item)
			{
				return macro.items.Contains(item);
			}

			/// <summary>
			/// Copies the entire collection to a compatible one-dimensional array.
			/// </summary>
			/// <param name="array">
			/// The one-dimensional array that is the destination of the elements copied
			/// from the collection.
			/// </param>
			/// <param name="arrayIndex">
			/// The zero-based index in <paramref name="array"/> at which copying begins.
			/// </param>
			/// <exception cref="ArgumentNullException">
			/// <paramref name="array"/> is <c>null</c>.
			/// </exception>
			/// <exception cref="ArgumentOutOfRangeException">
			/// <paramref name="arrayIndex"/> is less than zero or <paramref name="arrayIndex"/>
			/// is greater than the length of the <paramref name="array"/>.
			/// </exception>
			/// <exception cref="ArgumentException">
			/// The number of elements in the collection is greater than the available
			/// space from <paramref name="arrayIndex"/> to the end of the destination
			/// <paramref name="array"/>.
			/// </exception>
			public void CopyTo(MacroFunction[] array, int arrayIndex)
			{
				if (array == null) throw new ArgumentNullException("array");
				if (arrayIndex < 0) throw new ArgumentException("Array index is less than zero", "arrayIndex");

				foreach (MacroItem item in macro.items)
				{
					if (item is MacroFunction)
					{
						if (arrayIndex >= array.Length) throw new ArgumentException("Array index plus number of items is greater than length of the array");
						array[arrayIndex++] = (MacroFunction)item;
					}
				}
			}

			/// <summary>
			/// Gets count of items contained in the collection.
			/// </summary>
			/// <value>
			/// The number of objects contained in the collection.
			/// </value>
			public int Count
			{
				get
				{
					int count = 0;
					foreach (MacroItem item in macro.items)
					{
						if (item is MacroFunction) count++;
					}
					return count;
				}
			}

			bool ICollection<MacroFunction>.IsReadOnly
			{
				get
				{
					return false;
				}
			}

			/// <summary>
			/// Removes the first occurrence of an item from the collection.
			/// </summary>
			/// <param name="item">
			/// The object to remove from the collection.
			/// </param>
			/// <returns>
			/// <c>true</c> if object was successfully rempoved from the collection;
			/// otherwise, <c>false</c>. This method also returns <c>false</c> if item
			/// was not found in the original collection.
			/// </returns>
			public bool Remove(MacroFunction item)
			{
				return macro.items.Remove(item);
			}

			/// <summary>
			/// Returns iterator that can be used to iterate through all
			/// objects in the collection.
			/// </summary>
			/// <returns>
			/// An iterator that can be used to iterate through all objects in the collection.
			/// </returns>
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			/// <summary>
			/// Gets <c cref="MacroFunction">MacroFunction</c> item with specified name
			/// </summary>
			/// <param name="name">Name of the <c cref="MacroFunction">MacroFunction</c></param>
			/// <returns><c cref="MacroFunction">MacroFunction</c> with specified name if one exists; otherwise <c cref="MacroFunction">MacroFunction</c>.<b>null</b></returns>
			public MacroFunction this[string name]
			{
				get
				{
					foreach (MacroItem item in macro.items)
					{
						if (item is MacroFunction && item.Name == name)
						{
							return (MacroFunction)item;
						}
					}
					return null;
				}
			}

			#endregion
		}

		private enum MacroStatus
		{
			Uninitialized,//Not in any state
			Waiting, //Waiting for parameter or end of parameters
			WaitingSeparator, //Waiting for parameter separator
			InName, //Parsing name
			InNumber, //Parsing number
			InString, //Parsing string
			InChar, //Parsing char
			Finished //Done
		}

		private string code;
		private MacroItemCollection items;
		private MacroVariableCollection variables;
		private MacroFunctionCollection functions;

		/// <summary>
		/// Initializes a new instance of the <c cref="Macro">Macro</c> class.
		/// </summary>
		public Macro()
		{
			code = string.Empty;
			items = new MacroItemCollection();
			variables = new MacroVariableCollection(this);
			functions = new MacroFunctionCollection(this);
		}

		/// <summary>
		/// Gets or sets <c cref="Macro">Macro</c> code
		/// </summary>
		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				// Code must not be null. Execute reads its length directly.
				if (value == null) throw new ArgumentNullException();

				code = value;
			}
		}

		private static void ThrowUnexpectedCharacter(char value, int index)
		{
			throw new MacroException(string.Format("Unexpected character '{0}'", value), index);
		}

		/// <summary>
		/// Parses "(arg, arg, ...)" starting at index and returns one value for each entry in
		/// paramTypes, each checked and widened to that type. On return, index points just past the
		/// closing ')'. For functions it is called again recursively, so nested calls share and
		/// advance the same index. Errors carry the code offset where they occurred.
		/// </summary>
		private object[] GetArguments(ref int index, Type[] paramTypes)
		{
			if (paramTypes == null) throw new ArgumentNullException("paramTypes");
			if (index < 0) throw new ArgumentOutOfRangeException("index", index, "Code index is less than zero");
			int codeLength = this.code.Length;
			if (index > codeLength) throw new ArgumentOutOfRangeException("index", index, "Code index is greater than length");

			int paramCount = paramTypes.Length;
			object[] result = new object[paramCount];
			// Starts at -1 and goes up by one as each argument begins, so it always indexes the
			// argument being parsed.
			int resultIndex = -1;
			Type type = null;
			// typeCorrect false marks a value whose type is only a default, either an unsuffixed
			// integer literal or null. Only such values may be narrowed or converted beyond normal
			// widening further down.
			bool typeCorrect = false;
			object value = null;

			MacroStatus status = MacroStatus.Uninitialized;
			// Offset of the first character of the current argument. Error positions and Substring
			// bounds are taken from it.
			int valueBegin = index;
			// Number-parsing flags. gotA means at least one mantissa digit was seen, gotP a '.',
			// gotE an exponent marker, gotEValue an exponent digit, gotEAdditionalOperator a sign
			// after the exponent, and gotF the trailing 'f' suffix.
			bool gotA = false;
			bool gotP = false;
			bool gotE = false;
			bool gotEValue = false;
			bool gotEAdditionalOperator = false;
			bool gotF = false;

			while (index < codeLength && status != MacroStatus.Finished)
			{
				char thisChar = code[index];
				bool whitespace = char.IsWhiteSpace(thisChar);
				bool comma = thisChar == ',';
				bool dot = thisChar == '.';
				bool brackOpen = thisChar == '(';
				bool brackClose = thisChar == ')';
				bool separator = comma || brackOpen || brackClose;
				bool breaker = whitespace || separator;
				bool letter = char.IsLetter(thisChar);
				bool digit = char.IsDigit(thisChar);
				bool letterDigit = letter || digit;
				bool plusOrMinus = thisChar == '-' || thisChar == '+';
				bool numberChar = digit || plusOrMinus;
				bool underscore = thisChar == '_';
				bool nameChar = letter || underscore;
				bool eitherNameChar = letterDigit || underscore;
				bool quote = thisChar == '"';
				bool apostrophe = thisChar == '\'';
				bool exponentChar = thisChar == 'e' || thisChar == 'E';
				bool fChar = thisChar == 'f';

				switch (status)
				{
				case MacroStatus.Uninitialized:
					if (!whitespace)
					{
						if (brackOpen)
						{
							status = MacroStatus.Waiting;
						}
						else
						{
							ThrowUnexpectedCharacter(thisChar, index);
						}
					}
					break;
				case MacroStatus.Waiting:
					// Moves back one character so WaitingSeparator sees the ')' again and runs the
					// count check. "()" therefore succeeds only when paramCount is 0.
					if (brackClose)
					{
						status = MacroStatus.WaitingSeparator;
						index--;
						break;
					}
					if (!whitespace)
					{
						if (paramCount == 0)
						{
							throw new MacroException("No parameters expected", index);
						}
						if (nameChar)
						{
							status = MacroStatus.InName;
						}
						else if (numberChar)
						{
							status = MacroStatus.InNumber;
							// A leading '-' does not count as a digit, so "-" alone cannot end at
							// whitespace. A leading '+' does count, so "+" followed by whitespace
							// reaches int.Parse, which throws a FormatException.
							gotA = thisChar != '-';
							gotP = false;
							gotE = false;
							gotEValue = false;
							gotEAdditionalOperator = false;
							gotF = false;
						}
						else if (quote)
						{
							status = MacroStatus.InString;
						}
						else if (apostrophe)
						{
							status = MacroStatus.InChar;
						}
						else
						{
							ThrowUnexpectedCharacter(thisChar, index);
						}
						// Runs only after ThrowUnexpectedCharacter has let the character through.
						// Each new argument resets the type, marks it as correct by default, and
						// records where it starts.
						resultIndex++;
						type = null;
						typeCorrect = true;
						valueBegin = index;
					}
					break;
				case MacroStatus.WaitingSeparator:
					if (whitespace)
					{
						break;
					}
					if (comma)
					{
						// The comma ending the last allowed argument already triggers "Too many".
						// Example: with 2 parameters, the comma after the second argument throws.
						if (resultIndex + 1 == paramCount)
						{
							throw new MacroException(string.Format("Too many parameters (expected {0})", paramCount), index);
						}
						status = MacroStatus.Waiting;
					}
					else if (brackClose)
					{
						if (resultIndex + 1 < paramCount)
						{
							throw new MacroException(string.Format("Too few parameters (expected {0})", paramCount), index);
						}
						status = MacroStatus.Finished;
					}
					else
					{
						ThrowUnexpectedCharacter(thisChar, index);
					}
					// Type checking runs only when a comma or ')' closed an argument, never while
					// skipping whitespace.
					if (status != MacroStatus.WaitingSeparator && resultIndex >= 0)
					{
						Type currentParamType = paramTypes[resultIndex];
						// The literal's exact type is tried first. If that fails, only the listed
						// lossless widenings are allowed, plus default-typed int literals that fit
						// the target range. Example: 300 is accepted for short but rejected for
						// byte, and a typed int returned by a variable is never narrowed.
						bool assignable = currentParamType.IsAssignableFrom(type);
						if (!assignable)
						{
							if (!currentParamType.IsValueType)
							{
								// null is allowed for any reference parameter only when it came
								// from the "null" literal.
								if (type == typeof(object) && !typeCorrect && value == null) assignable = true;
							}
							else if (currentParamType == typeof(double))
							{
								if (type == typeof(byte))
								{
									value = (double)(byte)value;
									assignable = true;
								}
								else if (type == typeof(sbyte))
								{
									value = (double)(sbyte)value;
									assignable = true;
								}
								else if (type == typeof(ushort))
								{
									value = (double)(ushort)value;
									assignable = true;
								}
								else if (type == typeof(short))
								{
									value = (double)(short)value;
									assignable = true;
								}
								else if (type == typeof(uint))
								{
									value = (double)(uint)value;
									assignable = true;
								}
								else if (type == typeof(int))
								{
									value = (double)(int)value;
									assignable = true;
								}
								else if (type == typeof(ulong))
								{
									value = (double)(ulong)value;
									assignable = true;
								}
								else if (type == typeof(long))
								{
									value = (double)(long)value;
									assignable = true;
								}
								else if (type == typeof(float))
								{
									value = (double)(float)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(float))
							{
								if (type == typeof(byte))
								{
									value = (float)(byte)value;
									assignable = true;
								}
								else if (type == typeof(sbyte))
								{
									value = (float)(sbyte)value;
									assignable = true;
								}
								else if (type == typeof(ushort))
								{
									value = (float)(ushort)value;
									assignable = true;
								}
								else if (type == typeof(short))
								{
									value = (float)(short)value;
									assignable = true;
								}
								else if (type == typeof(uint))
								{
									value = (float)(uint)value;
									assignable = true;
								}
								else if (type == typeof(int))
								{
									value = (float)(int)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(ulong))
							{
								if (type == typeof(byte))
								{
									value = (ulong)(byte)value;
									assignable = true;
								}
								else if (type == typeof(ushort))
								{
									value = (ulong)(ushort)value;
									assignable = true;
								}
								else if (type == typeof(uint))
								{
									value = (ulong)(uint)value;
									assignable = true;
								}
								else if (type == typeof(int) && !typeCorrect && (int)value >= 0)
								{
									value = (ulong)(int)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(long))
							{
								if (type == typeof(byte))
								{
									value = (long)(byte)value;
									assignable = true;
								}
								else if (type == typeof(sbyte))
								{
									value = (long)(sbyte)value;
									assignable = true;
								}
								else if (type == typeof(ushort))
								{
									value = (long)(ushort)value;
									assignable = true;
								}
								else if (type == typeof(short))
								{
									value = (long)(short)value;
									assignable = true;
								}
								else if (type == typeof(uint))
								{
									value = (long)(uint)value;
									assignable = true;
								}
								else if (type == typeof(int))
								{
									value = (long)(int)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(uint))
							{
								if (type == typeof(byte))
								{
									value = (uint)(byte)value;
									assignable = true;
								}
								else if (type == typeof(ushort))
								{
									value = (uint)(ushort)value;
									assignable = true;
								}
								else if (type == typeof(int) && !typeCorrect && (int)value >= 0)
								{
									value = (uint)(int)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(int))
							{
								if (type == typeof(byte))
								{
									value = (int)(byte)value;
									assignable = true;
								}
								else if (type == typeof(sbyte))
								{
									value = (int)(sbyte)value;
									assignable = true;
								}
								else if (type == typeof(ushort))
								{
									value = (int)(ushort)value;
									assignable = true;
								}
								else if (type == typeof(short))
								{
									value = (int)(short)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(ushort))
							{
								if (type == typeof(byte))
								{
									value = (ushort)(byte)value;
									assignable = true;
								}
								else if (type == typeof(int) && !typeCorrect && (int)value >= 0 && (int)value <= ushort.MaxValue)
								{
									value = (ushort)(int)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(short))
							{
								if (type == typeof(byte))
								{
									value = (short)(byte)value;
									assignable = true;
								}
								else if (type == typeof(sbyte))
								{
									value = (short)(sbyte)value;
									assignable = true;
								}
								else if (type == typeof(int) && !typeCorrect && (int)value >= short.MinValue && (int)value <= short.MaxValue)
								{
									value = (short)(int)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(byte))
							{
								if (type == typeof(int) && !typeCorrect && (int)value >= 0 && (int)value <= byte.MaxValue)
								{
									value = (byte)(int)value;
									assignable = true;
								}
							}
							else if (currentParamType == typeof(sbyte))
							{
								if (type == typeof(int) && !typeCorrect && (int)value >= sbyte.MinValue && (int)value <= sbyte.MaxValue)
								{
									value = (sbyte)(int)value;
									assignable = true;
								}
							}
						}
						if (!assignable)
						{
							throw new MacroException(
								string.Format("Incompatible types for parameter {0}: excpected {1}, found {2}", resultIndex, currentParamType, type),
								valueBegin);
						}
						result[resultIndex] = value;
					}
					break;
				case MacroStatus.InName:
					if (breaker)
					{
						status = MacroStatus.WaitingSeparator;
						// index now sits on the breaker, so the name is the text from valueBegin
						// up to that character. Example: "abc(" gives "abc".
						string name = code.Substring(valueBegin, index - valueBegin);
						if (name == "true" || name == "false")
						{
							type = typeof(bool);
							value = name == "true";
						}
						else if (name == "null")
						{
							type = typeof(object);
							typeCorrect = false;
							value = null;
						}
						else
						{
							// Names are case sensitive, because the indexer compares with ==. The
							// words true, false and null are checked above and take priority over
							// any item with the same name.
							MacroItem item = items[name];
							if (item == null)
							{
								throw new MacroException(string.Format("Macro function or variable named \"{0}\" not found", name), valueBegin);
							}
							object[] args;
							if (item is MacroVariable)
							{
								args = new object[0];
							}
							else
							{
								try
								{
									// The recursive call moves index to just past the function's
									// ')'. The index-- and the loop's increment then land back on
									// that position.
									args = this.GetArguments(ref index, item.GetParameterTypes());
								}
								catch (MacroException e)
								{
									throw new MacroException(string.Format("Error parsing function \"{0}\" arguments", name), valueBegin, e);
								}
							}
							// The value type is the declared ItemType, so typeCorrect stays true
							// and no narrowing is applied to results.
							type = item.ItemType;
							try
							{
								value = item.Execute(args);
							}
							catch (Exception e)
							{
								// Any exception thrown from Execute, not only a MacroException, is
								// wrapped with the name and start offset.
								throw new MacroException(string.Format("Error executing function \"{0}\"", name), valueBegin, e);
							}
						}
						// Moves back one character so the breaker, or the next character after a
						// nested call, is handled again in WaitingSeparator.
						index--;
					}
					else if (!eitherNameChar)
					{
						ThrowUnexpectedCharacter(thisChar, index);
					}
					break;
				case MacroStatus.InNumber:
					// Precedence is (gotA && whitespace) || separator. A comma or bracket always
					// ends the number. Whitespace ends it only after a digit, so a sign may be
					// followed by spaces.
					if (gotA && whitespace || separator)
					{
						if (gotE && !gotEValue)
						{
							throw new MacroException("Exponent without digits in number", valueBegin);
						}
						status = MacroStatus.WaitingSeparator;
						// The trailing 'f' is cut off before parsing. "1.5f" becomes float 1.5,
						// and "2f", which has no '.' or 'e', is parsed as int 2.
						string numberString = code.Substring(valueBegin, index - valueBegin - (gotF ? 1 : 0));
						try
						{
							if (gotP || gotE)
							{
								if (gotF)
								{
									type = typeof(float);
									// The invariant culture reads '.' as the decimal point in any
									// culture.
									value = float.Parse(numberString, CultureInfo.InvariantCulture);
								}
								else
								{
									type = typeof(double);
									value = double.Parse(numberString, CultureInfo.InvariantCulture);
								}
							}
							else
							{
								type = typeof(int);
								typeCorrect = false;
								// Integer literals without '.' or 'e' default to int with
								// typeCorrect false. This is what allows their range-checked
								// conversion to smaller or unsigned parameter types.
								value = int.Parse(numberString);
							}
						}
						catch (FormatException e)
						{
							throw new MacroException("Invalid number constant", valueBegin, e);
						}
						catch (OverflowException e)
						{
							throw new MacroException("Too big number constant", valueBegin, e);
						}
						index--;
					}
					else
					{
						// 'f' must be the last character of a number. Anything after it, even a
						// digit, is rejected.
						if (gotF) ThrowUnexpectedCharacter(thisChar, index);
						if (dot)
						{
							if (!gotA || gotP) ThrowUnexpectedCharacter(thisChar, index);
							gotP = true;
						}
						else if (exponentChar)
						{
							if (!gotA || gotE) ThrowUnexpectedCharacter(thisChar, index);
							gotE = true;
						}
						else if (plusOrMinus)
						{
							// A sign inside a number is allowed only once, directly after 'e' and
							// before any exponent digit. Example: "1e-5" is accepted and "1-5" is
							// rejected.
							if (!gotE || gotEAdditionalOperator || gotEValue) ThrowUnexpectedCharacter(thisChar, index);
							gotEAdditionalOperator = true;
						}
						else if (digit)
						{
							gotA = true;
							if (gotE) gotEValue = true;
						}
						else if (fChar)
						{
							if (gotF || !gotA || gotE && !gotEValue) ThrowUnexpectedCharacter(thisChar, index);
							gotF = true;
						}
						else if (!whitespace)
						{
							ThrowUnexpectedCharacter(thisChar, index);
						}
					}
					break;
				case MacroStatus.InString:
					if (quote)
					{
						status = MacroStatus.WaitingSeparator;
						type = typeof(string);
						// Strings have no escape sequences. The first '"' always ends the string,
						// so the text cannot contain '"'.
						value = code.Substring(valueBegin + 1, index - valueBegin - 1);
					}
					break;
				case MacroStatus.InChar:
					if (apostrophe)
					{
						status = MacroStatus.WaitingSeparator;
						try
						{
							type = typeof(char);
							// char.Parse needs exactly one character, so '' and 'ab' produce
							// "Invalid char constant". An apostrophe cannot be expressed as a char
							// constant.
							value = char.Parse(code.Substring(valueBegin + 1, index - valueBegin - 1));
						}
						catch (FormatException e)
						{
							throw new MacroException("Invalid char constant", valueBegin, e);
						}
					}
					break;
				}
				index++;
			}
			// Text that is empty or all whitespace after '$' ends here, and so does input cut off
			// before the closing ')'.
			if (status == MacroStatus.Uninitialized)
			{
				throw new MacroException("Arguments not found", index);
			}
			if (status != MacroStatus.Finished)
			{
				throw new MacroException("Unexpected end of arguments", index);
			}
			return result;
		}

		/// <summary>
		/// Executes macro
		/// </summary>
		/// <returns>Text obtained by executing macro</returns>
		public string Execute()
		{
			StringBuilder result = new StringBuilder();
			int n = code.Length;
			// Scans the code once. "$$" emits a literal '$' and "$(...)" emits the value of one
			// argument. "//" emits a literal '/', and a single '/' becomes '\', which is not
			// doubled when the output already ends in '\'. Example: "a/b//c$$" gives "a\b/c$".
			for (int i = 0; i < n; i++)
			{
				char thisChar = code[i];
				if (thisChar == '$')
				{
					if (i != n - 1 && code[i + 1] == thisChar)
					{
						result.Append(thisChar);
						i++;
					}
					else
					{
						object[] args;
						try
						{
							// GetArguments must start on the character after '$'. It accepts
							// whitespace and then requires '(' there, so "$x" fails with
							// "Unexpected character".
							i++;
							// Asking for a single object parameter lets any value through,
							// including null from the "null" literal. Appending null adds nothing.
							args = GetArguments(ref i, new Type[] { typeof(object) });
						}
						catch (MacroException e)
						{
							// The outer error is reported at i, which GetArguments has already
							// advanced, so it can point past the '$'. The inner exception keeps
							// the exact position.
							throw new MacroException("Error parsing macro", i, e);
						}
						result.Append(args[0]);
						// GetArguments leaves i just past the closing ')'. The loop's i++ would
						// skip that character, so i is stepped back first.
						i--;
					}
				}
				else if (thisChar == '/')
				{
					if (i != n - 1 && code[i + 1] == thisChar)
					{
						result.Append(thisChar);
						i++;
					}
					else
					{
						// A '/' right after a '\' already in the output, whether written literally
						// or produced by an earlier '/', collapses into that one backslash.
						// Example: "a\/b" gives "a\b".
						if (result.Length == 0 || result[result.Length - 1] != '\\')
						{
							result.Append('\\');
						}
					}
				}
				else
				{
					result.Append(thisChar);
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Gets <c cref="MacroItemCollection">MacroItemCollection</c> of macro.
		/// </summary>
		public MacroItemCollection Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Gets <c cref="MacroVariableCollection">MacroVariableCollection</c> of macro.
		/// </summary>
		public MacroVariableCollection Variables
		{
			get
			{
				return variables;
			}
		}

		/// <summary>
		/// Gets <c cref="MacroFunctionCollection">MacroFunctionCollection</c> of macro.
		/// </summary>
		public MacroFunctionCollection Functions
		{
			get
			{
				return functions;
			}
		}
	}
}
