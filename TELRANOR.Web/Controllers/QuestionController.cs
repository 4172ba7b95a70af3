/*
 * Serves the question-bank pages for courses. It lists, filters, adds, edits, soft-removes,
 * restores and deletes questions and their answers, and bulk-imports questions from an .xlsx
 * sheet. The grid actions all finish by calling GridLibraryQuestionPartial with the same course,
 * topic, filter and search values, so after any change the client gets a freshly filtered grid,
 * and any message placed in ViewData["EditError"] beforehand is rendered with it. The chosen
 * course is kept in a "Course" cookie that SetCourseFilter writes and Index reads. Adding or
 * updating a question decodes the submitted HTML, derives a short name from it with
 * FunctionHelper.GetTeaserFromContent, and uses that name plus the topic to refuse duplicates.
 * Import goes through UploadFiles, which saves the file, hands it to ReadQuestionFromExcel and
 * deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TELRANOR.Model.Models;
using TELRANOR.Model.Common;
using TELRANOR.Service;
using TELRANOR.Web.Infrastructure.Core;
using TELRANOR.Web.Models;
using System.Text.RegularExpressions;
using AutoMapper;
using OfficeOpenXml;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;

namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// Every public method here is an MVC action, CheckInternetConnection included. All of them
    /// carry [Authorize] except CheckInternetConnection and LoadQuestion.
    /// </summary>
    public class QuestionController : Controller
    {
        /// <summary>
        /// The services are assigned once in the constructor and only read afterwards. Between
        /// requests, the only state the actions share is the "Course" cookie and the session data
        /// read in Index.
        /// </summary>
        IQuestionService _questionService;
        IAnswerService _answerService;
        ITopicService _topicService;
        ITypeQuestionService _typeQuestionService;
        ILevelQuestionService _levelQuestionService;
        ICourseService _courseService;
        private readonly IMapper _mapper;
        /// <summary>
        /// Only stores the seven injected dependencies. Nothing is queried here, so building the
        /// controller does no data access.
        /// </summary>
        public QuestionController(IQuestionService questionService, ITopicService topicService, ITypeQuestionService typeQuestionService, ILevelQuestionService levelQuestionService, IAnswerService answerService, ICourseService courseService, IMapper mapper)
        {
            this._questionService = questionService;
            this._answerService = answerService;
            this._topicService = topicService;
            this._typeQuestionService = typeQuestionService;
            this._levelQuestionService = levelQuestionService;
            this._courseService = courseService;
            this._mapper = mapper;
        }

        // GET: Question
        [Authorize]
        [Session]
        public ActionResult Index()
        {
            // Tells the layout which menu entry to highlight.
            ViewBag.Menu = "Question";
            // The course lists are set only when the session holds at least one course. Otherwise
            // the view gets no CourseData, CourseFilterLayoutData or CourseFilterLayoutDataID.
            if (SessionHelper.Information.Courses != null && SessionHelper.Information.Courses.Count() > 0)
            {
                // Lấy danh sách môn học của giảng viên
                var coursesID = SessionHelper.Information.Courses.Select(x => x.ID).ToList();

                // Lọc danh sách môn học cần hiển thị
                var courses = _courseService.GetAllByActive(true).ToList();
             
                // Nếu bộ lọc (dropdownlist chọn nhanh môn) tồn tại
                if (courses.Count() > 0)
                {
                    // The quick-filter dropdown lists every active course from the course service,
                    // and its preselected value is the ID of the first course in that list.
                    ViewBag.CourseFilterLayoutData = courses;
                    ViewBag.CourseFilterLayoutDataID = courses.FirstOrDefault().ID;
                }

                // CourseData receives the same list and is set even when that list is empty.
                ViewBag.CourseData = courses;
            }

            // Tải về loại câu hỏi
            var type = _typeQuestionService.GetAllByActive(true);
            // Only the question type whose ID is 2 reaches the page's type list; the other active
            // types returned by the service are dropped after the list is loaded.
            ViewBag.TypeQuestionData = type.ToList().Where(s => s.ID == 2);

            // Tải về độ khó
            var level = _levelQuestionService.GetAllByActive(true);
            // All active difficulty levels are passed unfiltered, unlike the type list above.
            ViewBag.LevelQuestionData = level.ToList();

            // The "Course" cookie remembers the last course picked through SetCourseFilter;
            // without it the topic filter is left unset. The value goes through int.Parse, so a
            // non-numeric cookie throws, and Index has no catch of its own.
            if (System.Web.HttpContext.Current.Request.Cookies["Course"] != null)
            {
                List<Topic> topics = _topicService.GetByCourse(int.Parse(System.Web.HttpContext.Current.Request.Cookies["Course"].Value)).ToList();
                // A topic with ID 0 is built in memory and put first as the "all topics" entry, so
                // the filter can send topic 0 to the grid. It is never saved.
                Topic allTopic = new Topic { ID = 0, Name = "Tất cả" };
                topics.Insert(0, allTopic);
                ViewBag.TopicFilterData = topics;
            }

            return View();
        }

        /// <summary>
        /// Stores the chosen course in the "Course" cookie for eight hours from the server's local
        /// time, so the next Index call rebuilds the same topic filter. It then returns the topic
        /// combobox for that course, with the ID 0 entry first, exactly as Index builds it.
        /// </summary>
        [Authorize]
        public ActionResult SetCourseFilter(int course)
        {
            try
            {
                HttpCookie myCookie = new HttpCookie("Course");
                myCookie.Value = course.ToString();
                myCookie.Expires = DateTime.Now.AddHours(8);
                Response.Cookies.Add(myCookie);
                List<Topic> topics = _topicService.GetByCourse(course).ToList();
                Topic allTopic = new Topic { ID = 0, Name = "Tất cả" };
                topics.Insert(0, allTopic);
                ViewBag.TopicFilterData = topics;

                return PartialView("ComboboxTopicPartital");
            }
            catch (Exception ex)
            {
                // On any failure the same partial is returned. If the exception came before
                // ViewBag.TopicFilterData was set, the combobox renders without topics.
                return PartialView("ComboboxTopicPartital");
            }
        }

        // Cập nhật bảng câu hỏi qua ajax
        [Authorize]
        public ActionResult GridLibraryQuestionPartial(bool active, int course, int topic, bool filter, string search)
        {
            // Builds the question grid for one course. The search text and the filter flag choose
            // one of four service queries. Non-empty search text with filter true runs the
            // per-user search, which is passed the signed-in user's name; filter false runs the
            // search over all users. With no search text the same split happens without a search
            // term. The result is mapped to QuestionViewModel and becomes the grid model.
            try
            {
                // Course 0 means no course has been chosen. The grid partial then renders with no
                // model and no lookup lists.
                if (course != 0)
                {
                    var type = _typeQuestionService.GetAllByActive(true);
                    var level = _levelQuestionService.GetAllByActive(true);
                    IEnumerable<Topic> topics = _topicService.GetByCourse(course);

                    // Topics, active types and active levels are materialised with ToList, so the
                    // view reads in-memory lists for its lookup columns instead of open queries.
                    ViewBag.Topic = topics.ToList();
                    ViewBag.TypeQuestion = type.ToList();
                    ViewBag.LevelQuestion = level.ToList();
                    // A null search string and an empty one are treated alike and both fall to the
                    // unsearched queries.
                    if (search != null && search.Length > 0)
                    {
                        if (filter)
                        {
                            // Filter true narrows the rows through User.Identity.Name; the topic
                            // value is passed through as received, including 0 from the "all
                            // topics" entry.
                            var questions = _questionService.GetUserByActiveAndCourseTopicSearch(course, topic, User.Identity.Name, search);
                            var questionsVm = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(questions);

                            return PartialView("GridLibraryQuestionPartial", questionsVm);
                        }
                        else
                        {
                            var questions = _questionService.GetAllByActiveAndCourseToPicSearch(course, topic, search);
                            var questionsVm = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(questions);

                            return PartialView("GridLibraryQuestionPartial", questionsVm);
                        }
                    }
                    else
                    {
                        if (filter)
                        {
                            var questions = _questionService.GetUserByActiveAndCourseTopic(course, topic, User.Identity.Name);
                            var questionsVm = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(questions);

                            return PartialView("GridLibraryQuestionPartial", questionsVm);
                        }
                        else
                        {
                            var questions = _questionService.GetAllByActiveAndCourseTopic(course, topic);
                            var questionsVm = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(questions);

                            return PartialView("GridLibraryQuestionPartial", questionsVm);
                        }
                    }
                }
                else
                {
                    return PartialView("GridLibraryQuestionPartial");
                }
            }
            catch (Exception ex)
            {
                // Exceptions become ViewData["EditError"] plus an empty grid rather than an error
                // page, so the ajax caller always gets grid HTML back.
                ViewData["EditError"] = ex.Message;
                return PartialView("GridLibraryQuestionPartial");
            }
        }

        /// <summary>
        /// Handles the grid's delete command as a soft removal. Only questionViewModel.ID is read.
        /// The navigation properties and audit data are excluded from binding. The record stays in
        /// place with Active set to false and the user and time stamped, and the grid is rebuilt
        /// with the same parameters whether the update worked or not.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeleteLibraryQuestionPartial([Bind(Exclude = "TypeQuestion,Answers,LevelQuestion,Topic,AuditableEntity")] QuestionViewModel questionViewModel, bool active, int course, bool filter, int topic, string search)
        {
            try
            {
                // The GetById result is used without a null check. An unknown ID therefore throws
                // on the next line, and the catch shows the message in the grid.
                var question = _questionService.GetById(questionViewModel.ID);
                question.Active = false;
                question.ActiveDate = DateTime.Now;
                question.ActiveBy = User.Identity.Name;

                Result result = _questionService.Update(question);
                if (result.Status == true)
                {
                    return GridLibraryQuestionPartial(active, course, topic, filter, search);
                }
                else
                {
                    // The service's Notication text goes into ViewData before the grid call.
                    // Because GridLibraryQuestionPartial runs on this same controller instance,
                    // the partial it returns still sees the message.
                    ViewData["EditError"] = result.Notication;
                    return GridLibraryQuestionPartial(active, course, topic, filter, search);
                }
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridLibraryQuestionPartial(active, course, topic, filter, search);
            }
        }


        /// <summary>
        /// Xóa 1 câu hỏi khi nó không có trong tất cả bài thi
        /// </summary>
        /// <param name="id"></param>
        /// <param name="course"></param>
        /// <param name="active"></param>
        /// <param name="filter"></param>
        /// <param name="topic"></param>
        /// <returns></returns>
        [Authorize]
        public ActionResult RemoveDataLibraryQuestion(int id, int course, bool active, bool filter, int topic, string search)
        {
            // This is a hard delete through _questionService.Delete. A refusal comes back as
            // Result.Status false, with the reason in Notication, which is shown above the
            // refreshed grid.
            try
            {
                // With course 0 nothing is deleted. The fall-through grid call then returns the
                // empty, model-less partial, as for any course-0 request.
                if (course != 0)
                {
                    Result result = _questionService.Delete(id);
                    if (result.Status == true)
                    {
                        return GridLibraryQuestionPartial(active, course, topic, filter, search);
                    }
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridLibraryQuestionPartial(active, course, topic, filter, search);
                    }
                }
                return GridLibraryQuestionPartial(active, course, topic, filter, search);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridLibraryQuestionPartial(active, course, topic, filter, search);
            }
        }

        /// <summary>
        /// Khôi phục câu hỏi
        /// </summary>
        /// <param name="id"></param>
        /// <param name="course"></param>
        /// <param name="active"></param>
        /// <param name="filter"></param>
        /// <param name="topic"></param>
        /// <returns></returns>
        [Authorize]
        public ActionResult ActiveDataLibraryQuestion(int id, int course, bool active, bool filter, int topic, string search)
        {
            // Reverses EditModesDeleteLibraryQuestionPartial. It writes the same three fields with
            // Active set to true, so ActiveDate and ActiveBy always record the most recent toggle
            // in either direction. Course 0 skips the update entirely.
            try 
            {
                if (course != 0)
                {
                    // As in the soft delete, a missing question is not checked for, and the
                    // resulting exception is reported through the catch.
                    Question question = _questionService.GetById(id);
                    question.Active = true;
                    question.ActiveDate = DateTime.Now;
                    question.ActiveBy = User.Identity.Name;
                    Result result = _questionService.Update(question);
                    if (result.Status == true)
                    {
                        return GridLibraryQuestionPartial(active, course, topic, filter, search);
                    }
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridLibraryQuestionPartial(active, course,  topic, filter, search);
                    }
                }
                return GridLibraryQuestionPartial(active, course,  topic, filter, search);
            }
            catch (Exception ex)
            {
                ViewData["EditError"] = ex.Message;
                return GridLibraryQuestionPartial(active, course, topic, filter, search);
            }
        }

        #region Thêm câu hỏi thủ công

        // Lấy thông tin loại câu hỏi(trắc nghiệm?,...)
        [Authorize]
        public ActionResult CheckTypeQuestion(int id)
        {
            // Tells the add/edit form whether the chosen type is multiple choice. Data is 1 for a
            // type with Choice set and 0 for one without. It is -1, with DataMess, when the ID is
            // unknown or a call throws. DataMuti is 0 in both success replies.
            try
            {
                var type = _typeQuestionService.GetById(id);
                if (type != null)
                {
                    if (!type.Choice)//tuluan
                    {
                        return Json(new { DataMuti = 0, Data = 0 }, JsonRequestBehavior.AllowGet);
                    }
                    else//trac nghiem
                    {
                        return Json(new { DataMuti = 0, Data = 1 }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { Data = -1, DataMess = "Không tồn tại dữ liệu" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { Data = -1, DataMess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Lấy danh sách môn học
        [Authorize]
        public ActionResult ComboboxCourseAddQuestionPartital()
        {
            try
            {
                // Lists every course from GetAll, active or not, unlike Index, which only offers
                // active courses.
                var course = _courseService.GetAll().ToList();
                return PartialView("ComboboxCourseAddQuestionPartital", course);
            }
            catch (Exception ex)
            {
                // On failure the partial renders with no model.
                return PartialView("ComboboxCourseAddQuestionPartital");
            }
        }

        // Lấy danh sách chủ đề của môn học
        [Authorize]
        public ActionResult ComboboxTopicAddQuestionPartital(int course)
        {
            try
            {
                // When adding, only topics whose ID is greater than 1 are offered.
                // ComboboxTopicEditQuestionPartital lists every topic of the course instead.
                var topics = _topicService.GetByCourse(course).ToList().Where(s => s.ID > 1);
                return PartialView("ComboboxTopicAddQuestionPartital", topics);
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxTopicAddQuestionPartital");
            }
        }

        // Lấy mức độ câu hỏi
        [Authorize]
        public ActionResult ComboboxLevelAddQuestionPartital(int type)
        {
            try
            {
                // Thông tin loại và độ khó câu hỏi
                var level = _levelQuestionService.GetAllByType(true, type).ToList();
                // Levels are limited to active ones for the given type ID, so changing the type in
                // the form calls this again to reload the list.
                return PartialView("ComboboxLevelAddQuestionPartital", level);
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxLevelAddQuestionPartital");
            }
        }

        // Lấy mức độ câu hỏi khi chỉnh sửa
        [Authorize]
        public ActionResult ComboboxLevelEditQuestionPartital(int type)
        {
            try
            {
                // Same query as ComboboxLevelAddQuestionPartital; only the partial view rendered
                // differs.
                var level = _levelQuestionService.GetAllByType(true, type).ToList();
                return PartialView("ComboboxLevelEditQuestionPartital", level);
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxLevelEditQuestionPartital");
            }
        }

        // Thêm câu hỏi
        [Authorize]
        public ActionResult AddQuestion(int course, int topic, int type, int level, int muti, decimal point, int line, string contentQuestion, 
            string answerOneContent, int answerOneChoice, string answerTwoContent, int answerTwoChoice, string answerThreeContent
            , int answerThreeChoice, string answerFourContent, int answerFourChoice, string answerFiveContent, int answerFiveChoice
            , string answerSixContent, int answerSixChoice, string answerSevenContent, int answerSevenChoice, string answerEightContent, int answerEightChoice)
        {
            // Creates one question and up to eight answers from a flat set of form values. The
            // question content arrives HTML-encoded. It is decoded into a StringWriter, and the
            // teaser of the decoded text becomes the Name, while Content keeps the encoded
            // original. If the name and topic pair already exists, the call returns data -1 before
            // anything is written.
            try
            {
                
                var writer = new System.IO.StringWriter();
                HttpUtility.HtmlDecode(contentQuestion, writer);

                var contentString = writer.ToString();

                // Passing the decoded string's own length as the limit asks for a teaser covering
                // the whole text. That teaser serves both as the display name and as the duplicate
                // key.
                var nameQuestion = FunctionHelper.GetTeaserFromContent(contentString, contentString.Length);


                // For example, if topic 5 already holds a question whose teaser equals this one,
                // the reply is data -1 and nothing is added. The check runs per topic only, so the
                // same text may exist in another topic.
                if (_questionService.GetByNameAndTopic(nameQuestion, topic) != null)
                {
                    return Json(new { data = -1, mess = "Đã có câu hỏi cùng nội dung trong chủ đề này" }, JsonRequestBehavior.AllowGet);
                }
                // Any non-zero muti gives ManyAnswer true, so 1 and 2 both mean several correct
                // answers are allowed. Point and LineNumber are stored as sent.
                Question question = new Question
                {
                    Name = nameQuestion,
                    Content = contentQuestion,
                    TypeId = type,
                    LevelId = level,
                    ManyAnswer = muti == 0 ? false : true,
                    LineNumber = line,
                    Point = point,
                    TopicId = topic
                };

                question.CreateBy = User.Identity.Name;
                question.ActiveBy = User.Identity.Name;

                // Answers need rs.ID, the key the service reports for the new question, so they
                // can only be created after a successful Add.
                Result rs = _questionService.Add(question);
                if (rs.Status == true)
                {
                    // numberAnswer counts the answers actually saved. numberAnswerError gathers
                    // one HTML line for each answer the service refused.
                    int numberAnswer = 0;
                    string numberAnswerError = "";

                    // Each of the eight answer blocks repeats the same steps, and an empty content
                    // string skips that slot. A form with text in slots 1, 2 and 5 therefore saves
                    // three answers. A null content string throws on Length and reaches the outer
                    // catch after the question itself has already been saved.
                    if (answerOneContent.Length > 0)
                    {
                        var writerOne = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerOneContent, writerOne);
                        var contentstringOne = writerOne.ToString();
                        var nameAnswerOne = FunctionHelper.GetTeaserFromContent(contentstringOne, contentstringOne.Length);

                        // Any non-zero choice marks the answer correct. Nothing here compares the
                        // number of correct answers with ManyAnswer; only AddAnswer enforces that.
                        Answer answerOne = new Answer
                        {
                            Name = nameAnswerOne,
                            Content = answerOneContent,
                            Correct = answerOneChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };

                        answerOne.CreateBy = User.Identity.Name;
                        answerOne.ActiveBy = User.Identity.Name;

                        // A refused answer does not stop the sequence or undo the question. Its
                        // Notication is appended, and the remaining slots are still tried.
                        Result resultOne = _answerService.Add(answerOne);
                        if (resultOne.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br> - Lỗi: " + resultOne.Notication;
                        }
                    }

                    // Slot two runs the same decode, teaser, create and count steps as slot one,
                    // adding to the same totals.
                    if (answerTwoContent.Length > 0)
                    {
                        var writerTwo = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerTwoContent, writerTwo);
                        var contentstringTwo = writerTwo.ToString();
                        var nameAnswerTwo = FunctionHelper.GetTeaserFromContent(contentstringTwo, contentstringTwo.Length);

                        Answer answerTwo = new Answer
                        {
                            Name = nameAnswerTwo,
                            Content = answerTwoContent,
                            Correct = answerTwoChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };
                        answerTwo.CreateBy = User.Identity.Name;
                        answerTwo.ActiveBy = User.Identity.Name;

                        Result resultTwo = _answerService.Add(answerTwo);
                        if (resultTwo.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br>- Lỗi: " + resultTwo.Notication;
                        }
                    }

                    // Slot three follows the same pattern. Skipping an empty slot does not
                    // renumber the later ones.
                    if (answerThreeContent.Length > 0)
                    {
                        var writerThree = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerThreeContent, writerThree);
                        var contentstringThree = writerThree.ToString();
                        var nameAnswerThree = FunctionHelper.GetTeaserFromContent(contentstringThree, contentstringThree.Length);

                        Answer answerThree = new Answer
                        {
                            Name = nameAnswerThree,
                            Content = answerThreeContent,
                            Correct = answerThreeChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };
                        answerThree.CreateBy = User.Identity.Name;
                        answerThree.ActiveBy = User.Identity.Name;

                        Result resultThree = _answerService.Add(answerThree);
                        if (resultThree.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br>- Lỗi: " + resultThree.Notication;
                        }
                    }

                    if (answerFourContent.Length > 0)
                    {
                        var writerFour = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerFourContent, writerFour);
                        var contentstringFour = writerFour.ToString();
                        var nameAnswerFour = FunctionHelper.GetTeaserFromContent(contentstringFour, contentstringFour.Length);

                        Answer answerFour = new Answer
                        {
                            Name = nameAnswerFour,
                            Content = answerFourContent,
                            Correct = answerFourChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };
                        answerFour.CreateBy = User.Identity.Name;
                        answerFour.ActiveBy = User.Identity.Name;

                        Result resultFour = _answerService.Add(answerFour);
                        if (resultFour.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br>- Lỗi: " + resultFour.Notication;
                        }
                    }

                    if (answerFiveContent.Length > 0)
                    {
                        var writerFive = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerFiveContent, writerFive);
                        var contentstringFive = writerFive.ToString();
                        var nameAnswerFive = FunctionHelper.GetTeaserFromContent(contentstringFive, contentstringFive.Length);

                        Answer asnwerFive = new Answer
                        {
                            Name = nameAnswerFive,
                            Content = answerFiveContent,
                            Correct = answerFiveChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };
                        asnwerFive.CreateBy = User.Identity.Name;
                        asnwerFive.ActiveBy = User.Identity.Name;

                        Result resultFive = _answerService.Add(asnwerFive);
                        if (resultFive.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br>- Lỗi: " + resultFive.Notication;
                        }
                    }

                    if (answerSixContent.Length > 0)
                    {
                        var writerSix = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerSixContent, writerSix);
                        var contentstringSix = writerSix.ToString();
                        var nameAnswerSix = FunctionHelper.GetTeaserFromContent(contentstringSix, contentstringSix.Length);

                        Answer answerSix = new Answer
                        {
                            Name = nameAnswerSix,
                            Content = answerSixContent,
                            Correct = answerSixChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };
                        answerSix.CreateBy = User.Identity.Name;
                        answerSix.ActiveBy = User.Identity.Name;

                        Result resultSix = _answerService.Add(answerSix);
                        if (resultSix.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br>- Lỗi: " + resultSix.Notication;
                        }
                    }

                    if (answerSevenContent.Length > 0)
                    {
                        var writerSeven = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerSevenContent, writerSeven);
                        var contentstringSeven = writerSeven.ToString();
                        var nameAnswerSeven = FunctionHelper.GetTeaserFromContent(contentstringSeven, contentstringSeven.Length);

                        Answer asnwerSeven = new Answer
                        {
                            Name = nameAnswerSeven,
                            Content = answerSevenContent,
                            Correct = answerSevenChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };
                        asnwerSeven.CreateBy = User.Identity.Name;
                        asnwerSeven.ActiveBy = User.Identity.Name;

                        Result resultSeven = _answerService.Add(asnwerSeven);
                        if (resultSeven.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br>- Lỗi: " + resultSeven.Notication;
                        }
                    }

                    // Slot eight is the last one the form can send, which matches the eight-answer
                    // ceiling AddAnswer enforces afterwards.
                    if (answerEightContent.Length > 0)
                    {
                        var writerEight = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(answerEightContent, writerEight);
                        var contentstringEight = writerEight.ToString();
                        var nameAnswerEight = FunctionHelper.GetTeaserFromContent(contentstringEight, contentstringEight.Length);

                        Answer answerEight = new Answer
                        {
                            Name = nameAnswerEight,
                            Content = answerEightContent,
                            Correct = answerEightChoice == 0 ? false : true,
                            QuestionId = rs.ID
                        };
                        answerEight.CreateBy = User.Identity.Name;
                        answerEight.ActiveBy = User.Identity.Name;

                        Result resultEight = _answerService.Add(answerEight);
                        if (resultEight.Status == true)
                        {
                            numberAnswer++;
                        }
                        else
                        {
                            numberAnswerError += "<br>- Lỗi: " + resultEight.Notication;
                        }
                    }


                    string numberAnswerErrorData = "";
                    // Every appended error line is longer than two characters, so this test is
                    // true as soon as one answer failed.
                    if (numberAnswerError.Length > 2)
                    {
                        numberAnswerErrorData = ". Xảy ra các lỗi sau: <br>" + numberAnswerError;
                    }

                    // The reply keeps data 0 even when some answers failed. For example, three
                    // saved answers and one refusal give a success message with the count 3
                    // followed by that one error line.
                    return Json(new { data = 0, mess = "Thêm câu hỏi thành công, với " + numberAnswer.ToString() + "câu trả lời" + numberAnswerErrorData }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // The question itself was refused, so no answers were attempted and nothing
                    // was written.
                    return Json(new { data = -1, mess = "Tạo mới chưa thành công: " + rs.Notication }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, mess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Load các đáp án của câu hỏi
        [Authorize]
        public ActionResult LoadAnswerQuestion(int id)
        {
            // Returns a question's answers as JSON. The reply is data 1 plus the list when the
            // question exists, and data -1 when it does not or a call throws.
            try
            {
                var question = _questionService.GetById(id);
                if (question != null)
                {
                    ViewBag.QuestionDetailData = question;

                    var answerDetail = _answerService.GetAllByQuestion(id);
                    ViewBag.AnswerDetailData = answerDetail.ToList();

                    // question.TypeQuestion must be loaded along with the question. If it is null,
                    // this access throws and the catch replies with data -1 and the message.
                    ViewBag.TypeChoiceQuestionData = question.TypeQuestion.Choice ? 1 : 0;

                    // The answer sequence is serialised as the service returned it, including
                    // every property the JSON serialiser can reach.
                    return Json(new { data = 1, list = answerDetail }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { data = -1 }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, mess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Tải dữ liệu chi tiết của một câu hỏi
        [Authorize]
        public ActionResult LoadDetailQuestion(int id)
        {
            // Renders the read-only detail partial, handing over the question, its answers and a
            // 1/0 choice flag through ViewBag. When the question is missing or a call throws, the
            // partial renders without them.
            try
            {
                var question = _questionService.GetById(id);
                if (question != null)
                {
                    ViewBag.QuestionDetailData = question;

                    var answerDetail = _answerService.GetAllByQuestion(id);
                    ViewBag.AnswerDetailData = answerDetail.ToList();

                    ViewBag.TypeChoiceQuestionData = question.TypeQuestion.Choice ? 1 : 0;
                }
                return PartialView("ContentDetailQuestionPartital");
            }
            catch (Exception ex)
            {
                return PartialView("ContentDetailQuestionPartital");
            }

        }

        // Chỉnh sửa câu hỏi
        #region Chỉnh sửa câu hỏi

        [Authorize]
        public ActionResult GetIdCourseEditQuestion(int topic)
        {
            // Maps a topic back to its course so the edit form can select the course before
            // loading that course's topics. The reply is Data 0 with the course ID, or -1 with a
            // message.
            try
            {
                var topicCheck = _topicService.GetById(topic);
                if (topicCheck != null)
                {
                    return Json(new { Data = 0, course = topicCheck.CourseId }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { Data = -1, mess = "Không tồn tại môn học thuộc chủ đề này"}, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { Data = -1, mess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        [Authorize]
        public ActionResult ComboboxTopicEditQuestionPartital(int course)
        {
            try
            {
                // Unlike the add combobox, this keeps topics with ID 0 or 1, so the topic a
                // question currently belongs to can always be shown.
                var topics = _topicService.GetByCourse(course).ToList();
                
                return PartialView("ComboboxTopicEditQuestionPartital", topics);
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxTopicEditQuestionPartital");
            }
        }

        [Authorize]
        public ActionResult LoadContentEditQuestion(int id)
        {
            // Prepares the question edit form: the entity is mapped to QuestionViewModel, and the
            // count of its correct answers is passed alongside it.
            try
            {
                var question = _questionService.GetById(id);
                if (question != null)
                {
                    // Lay de chinh sua noi dung
                    var questionViewModel = _mapper.Map<Question, QuestionViewModel>(question);

                    var answers = _answerService.GetAllByQuestion(question.ID).ToList();
                    int numberAnswer = 0;
                    // For example, four answers with two marked correct give NumberChoiceAnswer 2,
                    // and a question with no answers gives 0.
                    if (answers.Count() > 0)
                    {
                        var answerss = answers.Where(x => x.Correct == true).ToList();
                        numberAnswer = answerss.Count();
                    }

                    // Lay de gui ds dap an
                   ViewBag.NumberChoiceAnswer = numberAnswer;
                    
                    return PartialView("ContentQuestionEditPartital", questionViewModel);
                }
                else
                {
                    // An unknown ID renders the edit partial with no model, as does any exception.
                    return PartialView("ContentQuestionEditPartital");
                }
              
            }
            catch (Exception ex)
            {
                return PartialView("ContentQuestionEditPartital");
            }
        }

        [Authorize]
        public ActionResult UpdateQuestion(int id, int course, int topic, int type, int level, int muti, decimal point, int line, string contentQuestion)
        {
            // Overwrites every editable question field from the form after the same
            // decode-and-teaser step as AddQuestion. Answers are left as they are.
            try
            {
                var question = _questionService.GetById(id);
                if (question != null)
                {
                    var writer = new System.IO.StringWriter();
                    HttpUtility.HtmlDecode(contentQuestion, writer);

                    var contentString = writer.ToString();
                    var nameQuestion = FunctionHelper.GetTeaserFromContent(contentString, contentString.Length);

                    var questionCheck = _questionService.GetByNameAndTopic(nameQuestion, topic);
                    // The duplicate check excludes the question itself. Saving with unchanged
                    // content finds this same record (equal IDs) and proceeds, while a match with
                    // a different ID in the target topic stops the update.
                    if (questionCheck != null && questionCheck.ID != question.ID)
                    {
                        return Json(new { data = -1, mess = "Đã có câu hỏi cùng nội dung trong chủ đề này" }, JsonRequestBehavior.AllowGet);
                    }

                    question.Name = nameQuestion;
                    question.Content = contentQuestion;
                    question.TypeId = type;
                    question.LevelId = level;
                    question.ManyAnswer = muti == 0 ? false : true;
                    question.LineNumber = line;
                    question.Point = point;
                    question.TopicId = topic;

                    // Only UpdateBy is stamped. CreateBy and the Active audit fields keep their
                    // existing values.
                    question.UpdateBy = User.Identity.Name;

                    Result rs = _questionService.Update(question);
                    if (rs.Status == true)
                    {
                        return Json(new { data = 0, mess = "Cập nhật thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { data = -1, mess = "Cập nhật không thành công: " + rs.Notication }, JsonRequestBehavior.AllowGet);
                    }

                }
                else
                {
                    return Json(new { data = -1, mess = "Không tồn tại dữ liệu câu hỏi này" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, mess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Chỉnh sửa câu trả lời
        [Authorize]
        public ActionResult LoadContentEditAnswer(int id)
        {
            // Prepares the answer edit form with the mapped answer plus counts for its question.
            // answer.Question must be loaded, or the ManyAnswer read below throws into the catch.
            try
            {
                var answer = _answerService.GetById(id);
                if (answer != null)
                {
                    // Lay de chinh sua noi dung
                    var answerViewModel = _mapper.Map<Answer, AnswerViewModel>(answer);

                    // Số lượng câu trả lời cho câu hỏi
                    var answers = _answerService.GetAllByQuestion(answer.QuestionId).ToList();
                    // NumberAnswerEditAnswer is the total the service returns for the question.
                    // For example, five answers with one correct give 5 here and 1 in
                    // NumberChoiceEditAnswer.
                    ViewBag.NumberAnswerEditAnswer = answers.Count();

                    int numberAnswer = 0;
                    if (answers.Count() > 0)
                    {
                        var answerss = answers.Where(x => x.Correct == true).ToList();
                        numberAnswer = answerss.Count();
                    }

                    ViewBag.IDQuestionEditAnswer = answer.QuestionId;
                    ViewBag.MutiQuestionEditAnswer = answer.Question.ManyAnswer;
                    ViewBag.NumberChoiceEditAnswer = numberAnswer;

                    return PartialView("ContentAnswerEditPartital", answerViewModel);
                }
                else
                {
                    return PartialView("ContentAnswerEditPartital");
                }
            }
            catch (Exception ex)
            {
                return PartialView("ContentAnswerEditPartital");
            }
        }

        // Chỉnh sửa câu trả lời
        [Authorize]
        public ActionResult UpdateAnswer(int question, int id, string content, int choice)
        {
            // Overwrites the name, content and correct flag of one answer, using the same
            // decode-and-teaser naming as the add paths.
            try
            {
                var answer = _answerService.GetById(id);
                if (answer != null)
                {
                    var writer = new System.IO.StringWriter();
                    HttpUtility.HtmlDecode(content, writer);

                    var contentString = writer.ToString();
                    var nameAnswer = FunctionHelper.GetTeaserFromContent(contentString, contentString.Length);

                    answer.Name = nameAnswer;
                    answer.Content = content;
                    // Here only choice 1 marks the answer correct, and 0 or any other value marks
                    // it incorrect. AddAnswer and AddQuestion instead treat every non-zero value
                    // as correct.
                    answer.Correct = choice == 1 ? true : false;
                    answer.UpdateBy = User.Identity.Name;

                    Result rs = _answerService.Update(answer);

                    if (rs.Status == true)
                    {
                        return Json(new { data = 0, mess = "Cập nhật thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { data = -1, mess = "Cập nhật không thành công: " + rs.Notication }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { data = -1, mess = "Không tồn tại dữ liệu câu trả lời này" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, mess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Xoa câu trả lời
        [Authorize]
        public ActionResult RemoveAnswer(int id)
        {
            // Soft-removes one answer. The record stays, with Active set to false and the user and
            // time stamped; nothing is deleted.
            try
            {
                var answer = _answerService.GetById(id);

                if (answer != null)
                {
                    answer.Active = false;
                    answer.ActiveBy = User.Identity.Name;
                    answer.ActiveDate = DateTime.Now;

                    Result rs = _answerService.Update(answer);
                    if (rs.Status == true)
                    {
                        return Json(new { data = 0, mess = "Gỡ câu hỏi thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { data = -1, mess = "Gỡ câu hỏi không thành công: " + rs.Notication }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { data = -1, mess = "Không tồn tại dữ liệu câu trả lời này" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, mess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Them câu trả lời
        [Authorize]
        public ActionResult AddAnswer(int question, string content, int choice)
        {
            // Adds one answer to an existing question after checking two rules: the eight-answer
            // ceiling and the single-correct rule for questions whose ManyAnswer is false.
            try
            {
                var questions = _questionService.GetById(question);

                if (questions != null)
                {
                    var answers = _answerService.GetAllByQuestion(questions.ID).ToList();

                    // With 8 answers already returned by the service, Count() > 7 rejects the
                    // request. With 7, the eighth answer is allowed.
                    if (answers.Count() > 7)
                    {
                        return Json(new { data = -1, mess = "Đã vượt quá 8 câu trả lời" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        // The single-correct rule only runs for choice 1. For example, with
                        // ManyAnswer false and existing answers [correct, wrong], a new correct
                        // answer is refused; with ManyAnswer true, it is accepted whatever already
                        // exists.
                        if (choice == 1)
                        {
                            var answerss = answers.Where(x => x.Correct == true).ToList();
                            if (answerss.Count() > 0 && questions.ManyAnswer==false)
                            {
                                return Json(new { data = -1, mess = "Câu hỏi đang chọn loại một đáp án, chỉ có một đáp án đúng" }, JsonRequestBehavior.AllowGet);
                            }
                        }

                        // Unlike questions, answers get no duplicate check by name.
                        var writer = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(content, writer);

                        var contentString = writer.ToString();
                        var nameAnswer = FunctionHelper.GetTeaserFromContent(contentString, contentString.Length);

                        var answer = new Answer
                        {
                            Name = nameAnswer,
                            Content = content,
                            Correct = choice == 0 ? false : true,
                            QuestionId = questions.ID,
                        };
                        answer.CreateBy = User.Identity.Name;
                        answer.ActiveBy = User.Identity.Name;
                        Result rs = _answerService.Add(answer);
                        if (rs.Status == true)
                        {
                            return Json(new { data = 0, mess = "Thêm thành công" }, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            return Json(new { data = -1, mess = "Thêm không thành công: " + rs.Notication }, JsonRequestBehavior.AllowGet);
                        }
                    }
                }
                else
                {
                    return Json(new { data = -1, mess = "Không tồn tại dữ liệu câu hỏi này" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { data = -1, mess = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }
        #endregion

        #endregion

        #region Thêm câu hỏi hàng loạt với excel
        // Lay chu de cua mon
        [Authorize]
        public ActionResult ComboboxTopicQuestionImportPartital(int course)
        {
            try
            {
                // Lists every topic of the course, without the ID filter used when adding by hand.
                var topics = _topicService.GetByCourse(course);

                return PartialView("ComboboxTopicQuestionImportPartital", topics.ToList());
            }
            catch (Exception ex)
            {
                return PartialView("ComboboxTopicQuestionImportPartital");
            }
        }

        // Tai file mau
        [Authorize]
        public async Task<ActionResult> DownloadTemplateQuestionImport(int type)
        {
            // Provides the import template for the requested type. Type 2 selects the non-choice
            // file, and any other value selects the choice file. The file must exist under
            // ~/Content/Template/, or Data -1 is returned.
            try
            {
                string fname = "TemplateChoice.xlsx";
                string fnameOut = "TemplateChoice";
                if (type == 2)
                {
                    fname = "TemplateNonChoice.xlsx";
                    fnameOut = "TemplateNonChoice";
                }
                string pathTemplateFile = Path.Combine(Server.MapPath("~/Content/Template/"), fname);
                if (System.IO.File.Exists(pathTemplateFile))
                {
                    // When the outbound check succeeds, the template is copied and opened on the
                    // machine running this code, and the reply carries no path. When it fails, the
                    // reply carries the site-relative template path for the client to fetch.
                    if (CheckInternetConnection())
                    {
                        // The target is FunctionHelper.folderSave when that folder exists, and the
                        // process user's Personal folder otherwise. A fixed subfolder inside it is
                        // created on demand.
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        if (System.IO.Directory.Exists(FunctionHelper.folderSave))
                        {
                            path = FunctionHelper.folderSave;
                        }
                        string path1 = path + "\\MIRIMEX";
                        if (!System.IO.Directory.Exists(path1))
                        {
                            System.IO.Directory.CreateDirectory(path1);
                        }
                        // A new GUID in each copy's name keeps repeated downloads from overwriting
                        // each other, e.g. TemplateChoice followed by the GUID and ".xlsx".
                        string fnameData = fnameOut + System.Guid.NewGuid().ToString() + ".xlsx";

                        var fname1 = Path.Combine(path1, fnameData);
                        // Both streams are disposed by their using blocks before Process.Start
                        // runs, so the copy is complete and closed when it is opened.
                        using (FileStream SourceStream = System.IO.File.OpenRead(pathTemplateFile))
                        {
                            using (FileStream DestinationStream = System.IO.File.Create(Path.Combine(path1, fnameData)))
                            {
                                await SourceStream.CopyToAsync(DestinationStream);
                            }
                        }

                        // Opens the copy with whatever program the operating system associates
                        // with .xlsx files, on the machine running this code.
                        System.Diagnostics.Process.Start(@"" + fname1);

                        return Json(new { Data = 0, MessData = "Thao tác thành công" }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { Data = 0, MessData = "Thao tác thành công", pathName = "/Content/Template/" + fname }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    // The template file is missing from the site folder, so neither branch above
                    // runs.
                    return Json(new { Data = -1, MessData = "Không tìm thấy tập tin mẫu trên hệ thống" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { Data = -1, MessData = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Upload file
        [Authorize]
        public async Task<ActionResult> UploadFiles()
        {
            // Reads type, course and topic from the multipart form and takes only the first
            // uploaded file; any further files are ignored.
            try
            {
                string typeId = Request.Form["type"];
                var courseId = Request.Form["course"];
                var topicId = Request.Form["topic"];
                var files = Request.Files;

                if (files.Count > 0)
                {
                    var file = files[0];
                    // The extension is compared in lower case, so "Q.XLSX" is accepted, while
                    // ".xls" or ".csv" are rejected before anything is saved.
                    if (Array.IndexOf(new[] { ".xlsx" }, Path.GetExtension(file.FileName).ToLower()) == -1)
                    {
                        return Json(new { Data = -1, MessData = "Tập tin không phải excel" }, JsonRequestBehavior.AllowGet);
                    }
                    string folder = Server.MapPath("~/Content/Upload/Import/Question/");
                    if (!System.IO.Directory.Exists(folder))
                    {
                        System.IO.Directory.CreateDirectory(folder);
                    }
                    // Path.GetFileName drops any directory part the client sent, so only the bare
                    // file name is joined to the import folder.
                    string path = Path.Combine(Server.MapPath("~/Content/Upload/Import/Question/"), Path.GetFileName(file.FileName));
                    file.SaveAs(path);

                    int numberAnswer;
                    string mess;
                    int rs;
                    // The finally block deletes the saved file whether the import returns or
                    // throws, including when int.Parse fails on a form value. Any exception then
                    // goes on to the outer catch.
                    try
                    {
                        rs = ReadQuestionFromExcel(path, int.Parse(typeId), int.Parse(courseId), int.Parse(topicId), out numberAnswer, out mess);
                    }
                    finally
                    {
                        System.IO.File.Delete(Server.MapPath("~/Content/Upload/Import/Question/" + Path.GetFileName(file.FileName)));
                    }
                    // Zero imported questions counts as failure, and the collected row errors
                    // become the message. One or more imported questions gives Data 0 even if
                    // other rows failed.
                    if (rs == 0)
                    {
                        return Json(new { Data = -1, MessData = mess }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        // For example, 3 questions and 8 answers with some row errors produce a
                        // message with both counts, followed by the HTML error lines.
                        string messdata = "Import " + rs.ToString() + " câu hỏi ";
                        if (numberAnswer > 0)
                        {
                            messdata += " và " + numberAnswer.ToString() + " câu trả lời ";
                        }
                        messdata += "thành công";
                        if (mess.Length > 0)
                        {
                            messdata += ". Xảy ra các lỗi sau:  <br>" + mess;
                        }
                        return Json(new { Data = 0, MessData = messdata }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { Data = -1, MessData = "Vui lòng chọn tập tin cần tải lên" }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                return Json(new { Data = -1, MessData = ex.Message}, JsonRequestBehavior.AllowGet);
            }
        }

        // Import câu hỏi
        private int ReadQuestionFromExcel(string fullPath, int type, int course, int topic, out int numberAnswer, out string errorQuestionImportData)
        {
            // Reads the worksheet row by row and saves each valid row immediately, the question
            // first and then its answers. It returns the number of saved questions; the out values
            // give the saved answers and the collected HTML error lines.
            using (var package = new ExcelPackage(new FileInfo(fullPath)))
            {
                // Only the sheet at index 0 of the workbook is read.
                ExcelWorksheet sheet = package.Workbook.Worksheets[0];

                List<Question> questions = new List<Question>();
                List<Answer> answers = new List<Answer>();

                int numberQuestion = 0;
                int numberAnswerss = 0;

                string error = "";

                // Data starts two rows below the first used row, so when content begins at row 1
                // the first row read is 3. The rows above are treated as headers.
                for (int row = sheet.Dimension.Start.Row + 2; row <= sheet.Dimension.End.Row; row++)
                {
                    // Reaching row 1000 ends the loop before that row is read, so row 999 is the
                    // last one considered.
                    if (row == 1000)
                    {
                        break;
                    }
                    // Type 1 selects the multiple-choice column layout; any other value selects
                    // the written-answer layout.
                    if (type == 1)//tn
                    {
                        // The choice type is looked up again for every row. If no active choice
                        // type exists, an error is logged and the whole import stops.
                        // SingleOrDefault throws if more than one exists, which aborts the method
                        // with earlier rows already saved.
                        var types = _typeQuestionService.GetAllByChoiceAndActive(true, true).SingleOrDefault();
                        if (types == null)
                        {
                            error += "Chưa có loại câu hỏi trắc nghiệp <br>";
                            break;
                        }

                        // Choice layout: column 2 is the content, 3 the level name, 4 the
                        // many-answers flag and 5 the point. Columns 6/7 and 8/9 hold the first
                        // two answers and their correctness, and pairs 10/11 through 20/21 hold
                        // optional answers three to eight. Each failed check logs the row and
                        // skips to the next row.
                        if (sheet.Cells[row, 2].Text.Trim().Length == 0)
                        {
                            error += "Nội dung câu hỏi trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 3].Text.Trim().Length == 0)
                        {
                            error += "Độ khó câu hỏi trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        // The level is matched by its name text together with the type's ID, so a
                        // level name defined only for another type rejects the row.
                        var level = _levelQuestionService.GetByNameAndType(sheet.Cells[row, 3].Text.Trim(), types.ID);
                        if (level == null)
                        {
                            error += "Độ khó nhập chưa đúng, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 4].Text.Trim().Length == 0)
                        {
                            error += "Thông tin nhiều đáp án câu hỏi trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        string multi = "co", noMulti = "khong";
                        // After RemoveUnicode and lower-casing, the flag must equal "co" or
                        // "khong". The Length > 0 test is always true here, because the empty case
                        // was caught just above.
                        if (sheet.Cells[row, 4].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 4].Text.Trim().ToLower()) != multi && FunctionHelper.RemoveUnicode(sheet.Cells[row, 4].Text.Trim().ToLower()) != noMulti)
                        {
                            error += "Thông tin nhiều đáp án câu hỏi chưa đúng, chỉ là có hoặc không, dòng " + row.ToString() + "<br>";
                            continue;
                        }

                        // The point cell passes this check when either its Value or its trimmed
                        // Text is present.
                        if (sheet.Cells[row, 5].Value == null && sheet.Cells[row, 5].Text.Trim().Length == 0)
                        {
                            error += "Điểm câu hỏi trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }

                        // The pattern uses the current culture's decimal separator. With "." it
                        // accepts "2", "2.5", ".5" and "-1", and rejects "2." and "2,5".
                        // decimal.Parse later reads the text under the same culture.
                        Regex regex = new Regex(@"^[-+]?[0-9]*" + Regex.Escape(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + "?[0-9]+$");
                        if (sheet.Cells[row, 5].Value != null && sheet.Cells[row, 5].Text.Trim().Length > 0 && !regex.IsMatch(sheet.Cells[row, 5].Text.Trim()))
                        {
                            error += "Điểm câu hỏi đang nhập không phải là số, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 6].Text.Trim().Length == 0)
                        {
                            error += "Nội dung câu trả lời thứ nhất trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 7].Text.Trim().Length == 0)
                        {
                            error += "Đáp án câu trả lời thứ nhất trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        string correct = "dung", incorrect = "sai";
                        // Correctness cells must read "dung" or "sai" after the same normalisation
                        // as the flag column.
                        if (sheet.Cells[row, 7].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 7].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 7].Text.Trim().ToLower()) != incorrect)
                        {
                            error += "Đáp án câu trả lời thứ nhất không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                            continue;
                        }

                        if (sheet.Cells[row, 8].Text.Trim().Length == 0)
                        {
                            error += "Nội dung câu trả lời thứ hai trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 9].Text.Trim().Length == 0)
                        {
                            error += "Đáp án câu trả lời thứ hai trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 9].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 9].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 9].Text.Trim().ToLower()) != incorrect)
                        {
                            error += "Đáp án câu trả lời thứ hai không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        // The question is only built once the first two answers have passed
                        // validation. Unlike AddQuestion, no name-and-topic duplicate check runs,
                        // so importing the same sheet twice adds the rows twice.
                        var writer = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(sheet.Cells[row, 2].Text.Trim(), writer);

                        var contentString = writer.ToString();
                        var nameQuestion = FunctionHelper.GetTeaserFromContent(contentString, contentString.Length);
                        // ManyAnswer is true only for "co", and LineNumber is 0 for choice
                        // questions.
                        Question question = new Question
                        {
                            Name = nameQuestion,
                            Content = sheet.Cells[row, 2].Text.Trim(),
                            TypeId = types.ID,
                            LevelId = level.ID,
                            ManyAnswer = FunctionHelper.RemoveUnicode(sheet.Cells[row, 4].Text.Trim().ToLower()) == "co" ? true : false,
                            LineNumber = 0,
                            Point = decimal.Parse(sheet.Cells[row, 5].Text.Trim()),
                            TopicId = topic
                        };
                        question.CreateBy = User.Identity.Name;
                        question.ActiveBy = User.Identity.Name;

                        // Answers are written only after the question Add succeeds, using the ID
                        // it reports.
                        var questionS = _questionService.Add(question);
                        if (questionS.Status)
                        {
                            numberQuestion++;

                            // Them dap an thu nhat
                            var writerOne = new System.IO.StringWriter();
                            HttpUtility.HtmlDecode(sheet.Cells[row, 6].Text.Trim(), writerOne);
                            var contentstringOne = writerOne.ToString();
                            var nameAnswerOne = FunctionHelper.GetTeaserFromContent(contentstringOne, contentstringOne.Length);
                            // Because column 7 has already passed validation, the answer is
                            // correct exactly when the cell reads "dung".
                            Answer answerOne = new Answer
                            {
                                Name = nameAnswerOne,
                                Content = sheet.Cells[row, 6].Text.Trim(),
                                Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 7].Text.Trim().ToLower()) == "sai" ? false : true,
                                QuestionId = questionS.ID
                            };
                            answerOne.CreateBy = User.Identity.Name;
                            answerOne.ActiveBy = User.Identity.Name;
                            // A refused answer is logged but does not remove the question, which
                            // stays counted.
                            if (_answerService.Add(answerOne).Status)
                            {
                                numberAnswerss++;
                            }
                            else
                            {
                                error += "Thêm câu trả lời đáp án thứ nhất không thành công, dòng " + row.ToString() + "<br>";
                            }

                            // Them dap an thu 2
                            var writerTwo = new System.IO.StringWriter();
                            HttpUtility.HtmlDecode(sheet.Cells[row, 8].Text.Trim(), writerTwo);

                            var contentstringTwo = writerTwo.ToString();
                            var nameAnswerTwo = FunctionHelper.GetTeaserFromContent(contentstringTwo, contentstringTwo.Length);

                            Answer answerTwo = new Answer
                            {
                                Name = nameAnswerTwo,
                                Content = sheet.Cells[row, 8].Text.Trim(),
                                Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 9].Text.Trim().ToLower()) == "sai" ? false : true,
                                QuestionId = questionS.ID
                            };
                            answerTwo.CreateBy = User.Identity.Name;
                            answerTwo.ActiveBy = User.Identity.Name;
                            if (_answerService.Add(answerTwo).Status)
                            {
                                numberAnswerss++;
                            }
                            else
                            {
                                error += "Thêm câu trả lời đáp án thứ hai không thành công, dòng " + row.ToString() + "<br>";
                            }

                            // Them cau tra loi thu ba
                            bool ecel3 = false;
                            // Optional answers three to eight: an empty text cell skips the slot
                            // silently. Text with a missing or invalid correctness cell logs an
                            // error and drops only that answer; for example, text in column 10 and
                            // "maybe" in column 11 drops answer three and keeps the rest of the
                            // row.
                            if (sheet.Cells[row, 10].Text.Trim().Length > 0)
                            {
                                if (sheet.Cells[row, 11].Text.Trim().Length == 0)
                                {
                                    error += "Đáp án câu trả lời thứ ba trống, dòng " + row.ToString() + "<br>";
                                    // ecel3 collects both checks, so either failure alone blocks
                                    // this answer.
                                    ecel3 = true;
                                }
                                if (sheet.Cells[row, 11].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 11].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 11].Text.Trim().ToLower()) != incorrect)
                                {
                                    error += "Đáp án câu trả lời thứ ba không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                                    ecel3 = true;
                                }
                                if (!ecel3)
                                {
                                    // Them dap an thu ba
                                    var writerThree = new System.IO.StringWriter();
                                    HttpUtility.HtmlDecode(sheet.Cells[row, 10].Text.Trim(), writerThree);

                                    var contentstringThree = writerThree.ToString();
                                    var nameAnswerThree = FunctionHelper.GetTeaserFromContent(contentstringThree, contentstringThree.Length);

                                    Answer answerThree = new Answer
                                    {
                                        Name = nameAnswerThree,
                                        Content = sheet.Cells[row, 10].Text.Trim(),
                                        Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 11].Text.Trim().ToLower()) == "sai" ? false : true,
                                        QuestionId = questionS.ID
                                    };
                                    answerThree.CreateBy = User.Identity.Name;
                                    answerThree.ActiveBy = User.Identity.Name;
                                    if (_answerService.Add(answerThree).Status)
                                    {
                                        numberAnswerss++;
                                    }
                                    else
                                    {
                                        error += "Thêm câu trả lời đáp án thứ ba không thành công, dòng " + row.ToString() + "<br>";
                                    }
                                }
                            }

                            // Them cau tra loi thu tu
                            bool ecel4 = false;
                            // Fourth answer: columns 12 and 13, with the same rules as the third.
                            if (sheet.Cells[row, 12].Text.Trim().Length > 0)
                            {
                                if (sheet.Cells[row, 13].Text.Trim().Length == 0)
                                {
                                    error += "Đáp án câu trả lời thứ tư trống, dòng " + row.ToString() + "<br>";
                                    ecel4 = true;
                                }
                                if (sheet.Cells[row, 13].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 13].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 13].Text.Trim().ToLower()) != incorrect)
                                {
                                    error += "Đáp án câu trả lời thứ tư không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                                    ecel4 = true;
                                }
                                if (!ecel4)
                                {
                                    // Them dap an thu tu
                                    var writerTo = new System.IO.StringWriter();
                                    HttpUtility.HtmlDecode(sheet.Cells[row, 12].Text.Trim(), writerTo);
                                    var contentstringTo = writerTo.ToString();
                                    var nameAnswerTo = FunctionHelper.GetTeaserFromContent(contentstringTo, contentstringTo.Length);
                                    Answer answerFour = new Answer
                                    {
                                        Name = nameAnswerTo,
                                        Content = sheet.Cells[row, 12].Text.Trim(),
                                        Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 13].Text.Trim().ToLower()) == "sai" ? false : true,
                                        QuestionId = questionS.ID
                                    };
                                    answerFour.CreateBy = User.Identity.Name;
                                    answerFour.ActiveBy = User.Identity.Name;
                                    if (_answerService.Add(answerFour).Status)
                                    {
                                        numberAnswerss++;
                                    }
                                    else
                                    {
                                        error += "Thêm câu trả lời đáp án thứ tư không thành công, dòng " + row.ToString() + "<br>";
                                    }
                                }
                            }

                            // Them cau tra loi thu nam
                            bool ecel5 = false;
                            // Fifth answer: columns 14 and 15, with the same rules.
                            if (sheet.Cells[row, 14].Text.Trim().Length > 0)
                            {
                                if (sheet.Cells[row, 15].Text.Trim().Length == 0)
                                {
                                    error += "Đáp án câu trả lời thứ năm trống, dòng " + row.ToString() + "<br>";
                                    ecel5 = true;
                                }
                                if (sheet.Cells[row, 15].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 15].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 15].Text.Trim().ToLower()) != incorrect)
                                {
                                    error += "Đáp án câu trả lời thứ năm không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                                    ecel5 = true;
                                }
                                if (!ecel5)
                                {
                                    // Them dap an thu nam
                                    var writerFive = new System.IO.StringWriter();
                                    HttpUtility.HtmlDecode(sheet.Cells[row, 14].Text.Trim(), writerFive);
                                    var contentstringFive = writerFive.ToString();
                                    var nameAnswerFive = FunctionHelper.GetTeaserFromContent(contentstringFive, contentstringFive.Length);
                                    Answer answerFive = new Answer
                                    {
                                        Name = nameAnswerFive,
                                        Content = sheet.Cells[row, 14].Text.Trim(),
                                        Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 15].Text.Trim().ToLower()) == "sai" ? false : true,
                                        QuestionId = questionS.ID
                                    };
                                    answerFive.CreateBy = User.Identity.Name;
                                    answerFive.ActiveBy = User.Identity.Name;
                                    if (_answerService.Add(answerFive).Status)
                                    {
                                        numberAnswerss++;
                                    }
                                    else
                                    {
                                        error += "Thêm câu trả lời đáp án thứ năm không thành công, dòng " + row.ToString() + "<br>";
                                    }
                                }
                            }

                            // Them cau tra loi thu sau
                            bool ecel6 = false;
                            // Sixth answer: columns 16 and 17, with the same rules.
                            if (sheet.Cells[row, 16].Text.Trim().Length > 0)
                            {
                                if (sheet.Cells[row, 17].Text.Trim().Length == 0)
                                {
                                    error += "Đáp án câu trả lời thứ sáu trống, dòng " + row.ToString() + "<br>";
                                    ecel6 = true;
                                }
                                if (sheet.Cells[row, 17].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 17].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 17].Text.Trim().ToLower()) != incorrect)
                                {
                                    error += "Đáp án câu trả lời thứ sáu không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                                    ecel6 = true;
                                }
                                if (!ecel6)
                                {
                                    // Them dap an thu sau
                                    var writerSix = new System.IO.StringWriter();
                                    HttpUtility.HtmlDecode(sheet.Cells[row, 16].Text.Trim(), writerSix);
                                    var contentstringSix = writerSix.ToString();
                                    var nameAnswerSix = FunctionHelper.GetTeaserFromContent(contentstringSix, contentstringSix.Length);
                                    Answer answerSix = new Answer
                                    {
                                        Name = nameAnswerSix,
                                        Content = sheet.Cells[row, 16].Text.Trim(),
                                        Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 17].Text.Trim().ToLower()) == "sai" ? false : true,
                                        QuestionId = questionS.ID
                                    };
                                    answerSix.CreateBy = User.Identity.Name;
                                    answerSix.ActiveBy = User.Identity.Name;
                                    if (_answerService.Add(answerSix).Status)
                                    {
                                        numberAnswerss++;
                                    }
                                    else
                                    {
                                        error += "Thêm câu trả lời đáp án thứ sáu không thành công, dòng " + row.ToString() + "<br>";
                                    }
                                }
                            }

                            // Them cau tra loi thu bay
                            bool ecel7 = false;
                            // Seventh answer: columns 18 and 19, with the same rules.
                            if (sheet.Cells[row, 18].Text.Trim().Length > 0)
                            {
                                if (sheet.Cells[row, 19].Text.Trim().Length == 0)
                                {
                                    error += "Đáp án câu trả lời thứ bảy trống, dòng " + row.ToString() + "<br>";
                                    ecel7 = true;
                                }
                                if (sheet.Cells[row, 19].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 19].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 19].Text.Trim().ToLower()) != incorrect)
                                {
                                    error += "Đáp án câu trả lời thứ bảy không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                                    ecel7 = true;
                                }
                                if (!ecel7)
                                {
                                    // Them dap an thu bay
                                    var writerSeven = new System.IO.StringWriter();
                                    HttpUtility.HtmlDecode(sheet.Cells[row, 18].Text.Trim(), writerSeven);

                                    var contentstringSeven = writerSeven.ToString();
                                    var nameAnswerSeven = FunctionHelper.GetTeaserFromContent(contentstringSeven, contentstringSeven.Length);

                                    Answer answerSeven = new Answer
                                    {
                                        Name = nameAnswerSeven,
                                        Content = sheet.Cells[row, 18].Text.Trim(),
                                        Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 19].Text.Trim().ToLower()) == "sai" ? false : true,
                                        QuestionId = questionS.ID
                                    };
                                    answerSeven.CreateBy = User.Identity.Name;
                                    answerSeven.ActiveBy = User.Identity.Name;
                                    if (_answerService.Add(answerSeven).Status)
                                    {
                                        numberAnswerss++;
                                    }
                                    else
                                    {
                                        error += "Thêm câu trả lời đáp án thứ bảy không thành công, dòng " + row.ToString() + "<br>";
                                    }
                                }
                            }

                            // Them cau tra loi thu tam
                            bool ecel8 = false;
                            // Eighth answer: columns 20 and 21, the last pair, so a row carries at
                            // most eight answers.
                            if (sheet.Cells[row, 20].Text.Trim().Length > 0)
                            {
                                if (sheet.Cells[row, 21].Text.Trim().Length == 0)
                                {
                                    error += "Đáp án câu trả lời thứ tám trống, dòng " + row.ToString() + "<br>";
                                    ecel8 = true;
                                }
                                if (sheet.Cells[row, 21].Text.Trim().Length > 0 && FunctionHelper.RemoveUnicode(sheet.Cells[row, 21].Text.Trim().ToLower()) != correct && FunctionHelper.RemoveUnicode(sheet.Cells[row, 21].Text.Trim().ToLower()) != incorrect)
                                {
                                    error += "Đáp án câu trả lời thứ tám không đúng, chỉ là sai hoặc đúng, dòng " + row.ToString() + "<br>";
                                    ecel8 = true;
                                }
                                if (!ecel8)
                                {
                                    // Them dap an thu 8
                                    var writerEight = new System.IO.StringWriter();
                                    HttpUtility.HtmlDecode(sheet.Cells[row, 20].Text.Trim(), writerEight);

                                    var contentstringEight = writerEight.ToString();
                                    var nameAnswerEight = FunctionHelper.GetTeaserFromContent(contentstringEight, contentstringEight.Length);
                                    Answer answerEight = new Answer
                                    {
                                        Name = nameAnswerEight,
                                        Content = sheet.Cells[row, 20].Text.Trim(),
                                        Correct = FunctionHelper.RemoveUnicode(sheet.Cells[row, 21].Text.Trim().ToLower()) == "sai" ? false : true,
                                        QuestionId = questionS.ID
                                    };
                                    answerEight.CreateBy = User.Identity.Name;
                                    answerEight.ActiveBy = User.Identity.Name;
                                    if (_answerService.Add(answerEight).Status)
                                    {
                                        numberAnswerss++;
                                    }
                                    else
                                    {
                                        error += "Thêm câu trả lời đáp án thứ tám không thành công, dòng " + row.ToString() + "<br>";
                                    }
                                }

                            }
                        }
                        else
                        {
                            // The question was refused, so none of its answers were attempted.
                            error += "Thêm câu hỏi không thành công, dòng " + row.ToString() + "<br>";
                        }
                    }
                    else //tuluan
                    {
                        // Written-answer layout: column 2 is the content, 3 the level name, 4 the
                        // point and 5 the number of blank lines. There are no answer columns, and
                        // ManyAnswer is always false.
                        var types = _typeQuestionService.GetAllByChoiceAndActive(false, true).SingleOrDefault();
                        if (types == null)
                        {
                            error += "Chưa có loại câu hỏi tự luận <br>";
                            break;
                        }
                        if (sheet.Cells[row, 2].Text.Trim().Length == 0)
                        {
                            error += "Nội dung câu hỏi trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 3].Text.Trim().Length == 0)
                        {
                            error += "Độ khó câu hỏi trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        var level = _levelQuestionService.GetByNameAndType(sheet.Cells[row, 3].Text.Trim(), types.ID);
                        if (level == null)
                        {
                            error += "Độ khó nhập chưa đúng, dòng " + row.ToString() + "<br>";
                            continue;
                        }

                        if (sheet.Cells[row, 4].Value == null && sheet.Cells[row, 4].Text.Trim().Length == 0)
                        {
                            error += "Điểm câu hỏi trống, dòng " + row.ToString() + "<br>";
                            continue;
                        }

                        // The same culture-based decimal pattern as the choice layout, applied
                        // here to column 4.
                        Regex regex = new Regex(@"^[-+]?[0-9]*" + Regex.Escape(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + "?[0-9]+$");
                        if (sheet.Cells[row, 4].Value != null && sheet.Cells[row, 4].Text.Trim().Length > 0 && !regex.IsMatch(sheet.Cells[row, 4].Text.Trim()))
                        {
                            error += "Điểm câu hỏi đang nhập không phải là số, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        if (sheet.Cells[row, 5].Value == null && sheet.Cells[row, 5].Text.Trim().Length == 0)
                        {
                            error += "Số dòng trống để trả lời câu hỏi chưa có, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        // The line count must be an optionally signed whole number: "3" and "-2"
                        // pass, while "2.5" fails. int.Parse then reads the accepted text.
                        if (sheet.Cells[row, 5].Value != null && sheet.Cells[row, 5].Text.Trim().Length > 0 && !Regex.IsMatch(sheet.Cells[row, 5].Text.Trim(), @"^[-+]?[0-9]+$"))
                        {
                            error += "Số dòng trống để trả lời đang nhập không phải là số, dòng " + row.ToString() + "<br>";
                            continue;
                        }
                        var writer = new System.IO.StringWriter();
                        HttpUtility.HtmlDecode(sheet.Cells[row, 2].Text.Trim(), writer);

                        var contentString = writer.ToString();
                        var nameQuestion = FunctionHelper.GetTeaserFromContent(contentString, contentString.Length);

                        Question question = new Question
                        {
                            Name = nameQuestion,
                            Content = sheet.Cells[row, 2].Text.Trim(),
                            TypeId = types.ID,
                            LevelId = level.ID,
                            ManyAnswer = false,
                            LineNumber = int.Parse(sheet.Cells[row, 5].Text.Trim()),
                            Point = decimal.Parse(sheet.Cells[row, 4].Text.Trim()),
                            TopicId = topic
                        };
                        question.CreateBy = User.Identity.Name;
                        question.ActiveBy = User.Identity.Name;
                        // Only the question is written, so numberAnswer stays 0 for this layout.
                        if (_questionService.Add(question).Status)
                        {
                            numberQuestion++;
                        }
                        else
                        {
                            error += "Thêm câu hỏi không thành công, dòng " + row.ToString() + "<br>";
                        }
                    }
                }
                
                // The out values are assigned after the loop, so a break on a missing type still
                // reports the counts and errors gathered so far.
                errorQuestionImportData = error;
                numberAnswer = numberAnswerss;
                return numberQuestion;
            }
        }
        #endregion

        /// <summary>
        /// Returns true when a read stream to a public web address opens, and false on any
        /// exception; the stream is disposed without being read. The call is synchronous, so the
        /// caller waits until the request finishes or fails.
        /// </summary>
        public bool CheckInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (var stream = client.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }

                }
            }
            catch
            {

                return false;
            }
        }

        /// <summary>
        /// Renders the view of the same name with no model and sets no ViewBag values.
        /// </summary>
        public ActionResult LoadQuestion(int topic, bool filter, string search)
        {
            return View();
        }
    }
}
