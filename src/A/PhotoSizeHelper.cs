#region Using Directives
#endregion

namespace A {
    internal struct EPE {
        private bool all;
        private int top;
        private int left;
        private int right;
        private int bottom;

        public static readonly EPE ks = new EPE(0);

        public EPE(int value) {
            all = true;
            top = left = right = bottom = value;
        }

        public EPE(int leftValue, int topValue, int rightValue, int bottomValue) {
            top = topValue;
            left = leftValue;
            right = rightValue;
            bottom = bottomValue;
            all = top == left && top == right && top == bottom;
        }

        public int I {
            get {
                if (!all) {
                    return -1;
                }
                return top;
            }
            set {
                if (!all || top != value) {
                    all = true;
                    top = left = right = bottom = value;
                }
            }
        }

        public int Z {
            get {
                if (all) {
                    return top;
                }
                return bottom;
            }
            set {
                if (all || bottom != value) {
                    all = false;
                    bottom = value;
                }
            }
        }

        public int AB {
            get {
                if (all) {
                    return top;
                }
                return left;
            }
            set {
                if (all || left != value) {
                    all = false;
                    left = value;
                }
            }
        }

        public int BB {
            get {
                if (all) {
                    return top;
                }
                return right;
            }
            set {
                if (all || right != value) {
                    all = false;
                    right = value;
                }
            }
        }

        public int CB {
            get {
                return top;
            }
            set {
                if (all || top != value) {
                    all = false;
                    top = value;
                }
            }
        }

        public int DB {
            get {
                return AB + BB;
            }
        }

        public int EB {
            get {
                return CB + Z;
            }
        }

        public static EPE ru(EPE first, EPE second) {
            return OWE.I(first, second);
        }

        public static EPE rv(EPE first, EPE second) {
            return NWE.I(first, second);
        }

        public override bool Equals(object other) {
            return MWE.I(other) != null && LWE.I((EPE) other, this);
        }

        public static EPE operator +(EPE first, EPE second) {
            return new EPE(first.AB + second.AB, first.CB + second.CB, first.BB + second.BB, first.Z + second.Z);
        }

        public static EPE operator -(EPE first, EPE second) {
            return new EPE(first.AB - second.AB, first.CB - second.CB, first.BB - second.BB, first.Z - second.Z);
        }

        public static bool operator ==(EPE first, EPE second) {
            return first.AB == second.AB && first.CB == second.CB && first.BB == second.BB && first.Z == second.Z;
        }

        public static bool operator !=(EPE first, EPE second) {
            return !LWE.I(first, second);
        }

        public override int GetHashCode() {
            return (AB ^ FB(CB, 8) ^ FB(BB, 16) ^ FB(Z, 24));
        }

        public static int FB(int value, int shift) {
            shift %= 32;
            return (value << shift) | (value >> (32 - shift));
        }

        public override string ToString() {
            return KWE.I(new string[] {
				DTE.I(22411), AB.ToString(System.Globalization.CultureInfo.CurrentCulture), DTE.I(22424), CB.ToString(System.Globalization.CultureInfo.CurrentCulture), DTE.I(22435), BB.ToString(System.Globalization.CultureInfo.CurrentCulture), DTE.I(22450), Z.ToString(System.Globalization.CultureInfo.CurrentCulture), DTE.I(22467)
			});
        }

        private void ResetAll() {
            I = 0;
        }

        private void ResetBottom() {
            Z = 0;
        }

        private void ResetLeft() {
            AB = 0;
        }

        private void ResetRight() {
            BB = 0;
        }

        private void ResetTop() {
            CB = 0;
        }
    }
}
