namespace A
{
	using System.Globalization;

	internal struct EdgeSpacing
	{
		#region Fields

		/// <summary>The zero <see cref="EdgeSpacing" />.</summary>
		public static readonly EdgeSpacing Empty;

		/// <summary>Whether all edges share one value.</summary>
		private bool all;

		private int top;

		private int left;

		private int right;

		private int bottom;

		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="EdgeSpacing"/> struct with one value for all edges.</summary>
		/// <param name="all">The value of all edges.</param>
		public EdgeSpacing(int all)
		{
			this.all = true;
			this.top = this.left = this.right = this.bottom = all;
		}

		/// <summary>Initializes a new instance of the <see cref="EdgeSpacing"/> struct.</summary>
		/// <param name="left">The left edge.</param>
		/// <param name="top">The top edge.</param>
		/// <param name="right">The right edge.</param>
		/// <param name="bottom">The bottom edge.</param>
		public EdgeSpacing(int left, int top, int right, int bottom)
		{
			this.top = top;
			this.left = left;
			this.right = right;
			this.bottom = bottom;
			this.all = this.top == this.left && this.top == this.right && this.top == this.bottom;
		}

		static EdgeSpacing()
		{
			Empty = new EdgeSpacing(0);
		}

		#endregion

		#region Properties

		/// <summary>Gets or sets the value of all edges; -1 if they differ.</summary>
		public int All
		{
			get { return this.all ? this.top : -1; }

			set
			{
				if (!this.all || this.top != value)
				{
					this.all = true;
					this.top = this.left = this.right = this.bottom = value;
				}
			}
		}

		/// <summary>Gets or sets the bottom edge.</summary>
		public int Bottom
		{
			get { return this.all ? this.top : this.bottom; }
			set
			{
				if (this.all || this.bottom != value)
				{
					this.all = false;
					this.bottom = value;
				}
			}
		}

		/// <summary>Gets or sets the left edge.</summary>
		public int Left
		{
			get { return this.all ? this.top : this.left; }
			set
			{
				if (this.all || this.left != value)
				{
					this.all = false;
					this.left = value;
				}
			}
		}

		/// <summary>Gets or sets the right edge.</summary>
		public int Right
		{
			get { return this.all ? this.top : this.right; }
			set
			{
				if (this.all || this.right != value)
				{
					this.all = false;
					this.right = value;
				}
			}
		}

		/// <summary>Gets or sets the top edge.</summary>
		public int Top
		{
			get { return this.top; }
			set
			{
				if (this.all || this.top != value)
				{
					this.all = false;
					this.top = value;
				}
			}
		}

		/// <summary>Gets the sum of the left and right edges.</summary>
		public int Horizontal
		{
			get { return this.Left + this.Right; }
		}

		/// <summary>Gets the sum of the top and bottom edges.</summary>
		public int Vertical
		{
			get { return this.Top + this.Bottom; }
		}

		#endregion

		#region Methods

		public static EdgeSpacing Add(EdgeSpacing first, EdgeSpacing second)
		{
			return first + second;
		}

		public static EdgeSpacing Subtract(EdgeSpacing first, EdgeSpacing second)
		{
			return first - second;
		}

		public override bool Equals(object other)
		{
			return other is EdgeSpacing && (EdgeSpacing)other == this;
		}

		public static EdgeSpacing operator +(EdgeSpacing first, EdgeSpacing second)
		{
			return new EdgeSpacing(first.Left + second.Left, first.Top + second.Top, first.Right + second.Right, first.Bottom + second.Bottom);
		}

		public static EdgeSpacing operator -(EdgeSpacing first, EdgeSpacing second)
		{
			return new EdgeSpacing(first.Left - second.Left, first.Top - second.Top, first.Right - second.Right, first.Bottom - second.Bottom);
		}

		public static bool operator ==(EdgeSpacing first, EdgeSpacing second)
		{
			return first.Left == second.Left && first.Top == second.Top && first.Right == second.Right && first.Bottom == second.Bottom;
		}

		public static bool operator !=(EdgeSpacing first, EdgeSpacing second)
		{
			return !(first == second);
		}

		public override int GetHashCode()
		{
			return this.Left ^ EdgeSpacing.RotateLeft(this.Top, 8) ^ EdgeSpacing.RotateLeft(this.Right, 16) ^ EdgeSpacing.RotateLeft(this.Bottom, 24);
		}

		/// <summary>Rotates the bits of a value to the left.</summary>
		/// <param name="value">The value.</param>
		/// <param name="shift">The number of bits.</param>
		/// <returns>The rotated value.</returns>
		public static int RotateLeft(int value, int shift)
		{
			shift %= 0x20;
			return (value << shift) | (value >> (0x20 - shift));
		}

		/// <summary>Gets the string that represents this object.</summary>
		/// <returns>A string describing the contents of this object.</returns>
		public override string ToString()
		{
			return string.Concat(
						"A :",
						this.Left.ToString(CultureInfo.CurrentCulture),
						", R :",
						this.Top.ToString(CultureInfo.CurrentCulture),
						", G :",
						this.Right.ToString(CultureInfo.CurrentCulture),
						", B :",
						this.Bottom.ToString(CultureInfo.CurrentCulture));
		}

		private void ResetAll()
		{
			this.All = 0;
		}

		private void ResetBottom()
		{
			this.Bottom = 0;
		}

		private void ResetLeft()
		{
			this.Left = 0;
		}

		private void ResetRight()
		{
			this.Right = 0;
		}

		private void ResetTop()
		{
			this.Top = 0;
		}
		#endregion
	}
}
