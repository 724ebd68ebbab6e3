// Stands in for SDL's FileCheck protection library (Sdl.Core.FileCheck): the product a licence is asked for.
using System;

namespace Sdl.Core.FileCheck
{
    public class ProductInfo
    {
        public Int32 CustomerNumber { get; set; }
        public Int32 ProductId { get; set; }
        public Int32 X { get; set; }
        public Int32 Y { get; set; }
        public Int32 Z { get; set; }
    }
}
