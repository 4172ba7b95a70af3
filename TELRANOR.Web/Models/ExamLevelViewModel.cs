namespace TELRANOR.Web.Models
{
    public class ExamLevelViewModel
    {
        public int ID { get; set; }

        public int ExamId { get; set; }

        public int LevelId { get; set; }

        public int TopicId { get; set; }

        public int Number { get; set; }

        // 0: cả thư viện, khác 0: câu hỏi của tôi
        public int Type { get; set; }

        // 1: tính điểm theo tổng điểm
        public int TypePoint { get; set; }

        public decimal? SumPoint { get; set; }
    }
}
