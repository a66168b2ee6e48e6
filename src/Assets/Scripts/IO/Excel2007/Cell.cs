/*
 * Holds one spreadsheet cell: its address plus a boxed string, bool, int, long, float or double
 * value, or no value for a merged placeholder. The typed getters require the exact stored type,
 * while ValueOf converts. ApplyMerge fills a placeholder from the first merge span on the sheet
 * that contains its address.
 */
using System;
using System.ComponentModel;

namespace Ixvalin.IO.Excel2007
{
	public sealed class Cell
	{
		/// <summary>
		/// A cell built from an address only is a merged placeholder; its Value stays null until
		/// ApplyMerge.
		/// </summary>
		public Cell(Address address)
		{
			this.Address = address;
			this.IsMerged = true;
		}

		public Cell(string value, Address address)
		{
			this.Address = address;
			this.Value = value;
		}

		public Cell(bool value, Address address)
		{
			this.Address = address;
			this.Value = value;
		}

		public Cell(int value, Address address)
		{
			this.Address = address;
			this.Value = value;
		}

		/// <summary>
		/// A long stays a long, so IsInteger is false and Integer throws for it; ValueOf still
		/// converts it.
		/// </summary>
		public Cell(long value, Address address)
		{
			this.Address = address;
			this.Value = value;
		}

		public Cell(float value, Address address)
		{
			this.Address = address;
			this.Value = value;
		}

		public Cell(double value, Address address)
		{
			this.Address = address;
			this.Value = value;
		}

		public Address Address { get; private set; }

		public object Value { get; private set; }

		public bool IsMerged { get; private set; }

		public T ValueOf<T>()
		{
			return (T)this.ValueOf(typeof(T));
		}

		public object ValueOf(Type t)
		{
			// A value of the same type is returned as is. A string goes through the TypeDescriptor
			// converter, so "42" to int gives 42. Anything else goes through Convert.ChangeType,
			// so double 2.5 to int gives 2 (rounded to even). A null value asked for as a value
			// type throws InvalidCastException.
			return this.Value?.GetType() == t ? this.Value : this.Value is string ? TypeDescriptor.GetConverter(t).ConvertFrom(this.Value) : Convert.ChangeType(this.Value, t);
		}

		public string String
		{
			get
			{
				if (!this.IsString)
				{
					throw new InvalidCastException();
				}

				return (string)this.Value;
			}
		}

		public int Integer
		{
			get
			{
				if (!this.IsInteger)
				{
					throw new InvalidCastException();
				}

				return (int)this.Value;
			}
		}

		public bool Boolean
		{
			get
			{
				if (!this.IsBoolean)
				{
					throw new InvalidCastException();
				}

				return (bool)this.Value;
			}
		}

		public float Single
		{
			get
			{
				if (!this.IsSingle)
				{
					throw new InvalidCastException();
				}

				return (float)this.Value;
			}
		}

		public double Double
		{
			get
			{
				if (!this.IsDouble)
				{
					throw new InvalidCastException();
				}

				return (double)this.Value;
			}
		}

		public bool IsInteger
		{
			get { return this.Value is int; }
		}

		public bool IsSingle
		{
			get { return this.Value is float; }
		}

		public bool IsDouble
		{
			get { return this.Value is double; }
		}

		public bool IsBoolean
		{
			get { return this.Value is bool; }
		}

		public bool IsString
		{
			get { return this.Value is string; }
		}

		public void ApplyMerge(WorkSheet sheet)
		{
			if (this.IsMerged)
			{
				foreach (var span in sheet.MergeCells)
				{
					if (span.Contains(this.Address))
					{
						// The placeholder takes the value of the sheet cell at the span's From
						// address. With no containing span it keeps null.
						this.Value = sheet[span.From].Value;
						break;
					}
				}
			}
		}
	}
}
