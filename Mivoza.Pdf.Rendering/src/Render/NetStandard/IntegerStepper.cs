namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Steps an integer from a start value to an end value in count equal steps, carrying the
    /// remainder so the last step lands exactly on the end value.
    /// </summary>
    internal class IntegerStepper
    {
        private int count;
        private int step;
        private int remainder;
        private int error;
        private int value;

        internal IntegerStepper(int start, int end, int count)
        {
            this.count = count <= 0 ? 1 : count;
            step = (end - start) / this.count;
            remainder = (end - start) % this.count;
            error = remainder;
            value = start;
            if (error <= 0)
            {
                error += this.count;
                remainder += this.count;
                step--;
            }
            error -= this.count;
        }

        /// <summary>
        /// Current value.
        /// </summary>
        internal int Value
        {
            get { return value; }
        }

        /// <summary>
        /// Moves the stepper one step on and returns it.
        /// </summary>
        internal static IntegerStepper Step(IntegerStepper stepper)
        {
            stepper.error += stepper.remainder;
            stepper.value += stepper.step;
            if (stepper.error > 0)
            {
                stepper.error -= stepper.count;
                stepper.value++;
            }
            return stepper;
        }
    }
}
