/*
 * Exception type whose ToString returns a fixed short text, not details.
 */
using System;
using System.Windows.Forms;
namespace JupiterPro {
    class MyExp : Exception {
        public MyExp() {}
        public override string ToString() { return " bla "; }
    }
}
