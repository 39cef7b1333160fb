/*
 * A named numeric result with a validity state, plus the codes that state can take.
 */
namespace Cynerix.iM2.Instrument.Common
{
    public class Result
    {
        /// <summary>
        /// The parameterless constructor leaves State at 0, which matches no ResultState member,
        /// whereas the named constructor marks the result Valid.
        /// </summary>
        public Result()
        {
        }

        public Result(string name, double value)
        {
            Name = name;
            Value = value;
            State = ResultState.Valid;
        }

        public string Name
        { 
            get; 
            set; 
        }

        public double Value 
        { 
            get; 
            set; 
        }

        public ResultState State
        {
            get;
            set;
        }
    }

    public enum ResultState
    {
        Valid = 1,
        ConditionNotSatisfied = 2,
        Error = 3,
        NoCalculation = 4,
        Unkown = -1,
        AboveRange = 5,
        BelowRange = 6,
        Exception = 7
    }
}
