using GARVATRO.CourseManager;

namespace GARVATRO
{
    /// <summary>
    /// Makes an FTP training from an FTP base course, whose stage powers are percentages of the
    /// FTP: each stage gets percent * FTP / 100 watts, raised by 5 % per difficulty step, and the
    /// stages are run 1 + repeatation times.
    /// </summary>
    public class FTPGenerator
    {
        private Course _baseCourse;
        private int _ftp;
        private int _difficulty;
        private int _repeatation;

        public FTPGenerator(Course baseCourse, int ftp, int difficulty, int repeatation)
        {
            _baseCourse = baseCourse;
            _ftp = ftp;
            _difficulty = difficulty;
            _repeatation = repeatation;
        }

        public Course Generate()
        {
            Course result = new Course(_baseCourse);
            result.clearPoints();
            int count = _baseCourse.getNumberOfPoints(0);
            for (int r = 0; r <= _repeatation; r++)
            {
                for (int i = 0; i < count; i++)
                {
                    CoursePoint p = _baseCourse.getPoint(0, i);
                    p.Watt = System.Math.Round(p.Watt * _ftp / 100.0 * (100 + 5 * _difficulty) / 100.0);
                    result.addPoint(p);
                }
            }
            result.calculateDistances();
            return result;
        }
    }
}
