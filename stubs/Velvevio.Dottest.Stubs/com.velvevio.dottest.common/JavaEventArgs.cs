// Stand-in for the converted Java event arguments.
using System;

namespace com.velvevio.dottest.common
{
    public class JavaEventArgs : EventArgs
    {
    }
}
