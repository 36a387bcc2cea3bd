using System;
using PowerLink;

namespace PowerLink
{
    //NOTE: This class is used in the same way on both PM380x ver 1.xx and 2.00
    //There is no need for custom implementation af ClsShunt (but should be fine because of inheritance)
    public class ClsShunt
    {
        public String SerialNum { get; set; }

        public Shunt ShuntType
        {
            get { return _ShuntType; }
            set { _ShuntType = value; }
        }

        /// <summary>
        /// Defaults to the external shunt when an instance is built from a serial number only.
        /// </summary>
        private Shunt _ShuntType = Shunt.PA4External;

        public ClsShunt(string Serial)
        {
            SerialNum = Serial;
        }

        public ClsShunt(Shunt shType)
        {
            _ShuntType = shType;
        }
    }
}
