/*
 * Runs the exam-management screens of an ASP.NET MVC site. It lists exams and soft-deletes,
 * restores or deletes them, and it defines each exam's structure as rows that give how many
 * questions to draw per topic and difficulty level. It also attaches essay questions to an exam
 * and generates tests by drawing questions at random from the question bank. Grid actions return
 * partial views and, after every edit, rebuild their grid by calling the matching grid action,
 * passing any error through ViewData["EditError"]. Creation and generation actions return JSON
 * whose result is 0 on success and -1 on failure, with a few noted exceptions. A "Course" cookie
 * written by SetCourseFilter decides which topics Index shows, and test generation refuses to run
 * until the exam has structure rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Data.Utility;
using TELRANOR.Model.Models;
using TELRANOR.Model.Common;
using TELRANOR.Service;
using TELRANOR.Web.Models;
using AutoMapper;
using System.IO;

namespace TELRANOR.Web.Controllers
{
    /// <summary>
    /// Almost every action wraps its work in try/catch, so a service exception becomes an error
    /// message, an empty partial or a model-less view rather than an error page; Index is the one
    /// action without a catch. Every public action carries [Authorize], so an unauthenticated
    /// request never reaches the action body.
    /// </summary>
    public class ExamController : Controller
    {
        // GET: /Exam/
        IQuestionEssayService _questionEssayService;
        /// <summary>
        /// Handles exams, their ExamLevel structure rows (exam, topic, level, count) and code
        /// generation for new exams.
        /// </summary>
        IExamService _examService;
        /// <summary>
        /// Creates tests, links them to an exam, attaches question lists to them, and clears the
        /// tests of an exam or a single test when generation fails or a test is removed.
        /// </summary>
        ITestService _testService;
        /// <summary>
        /// Queries the question bank by course, topic and level, either the shared bank or only
        /// questions owned by the signed-in user, and looks up the questions of a test.
        /// </summary>
        IQuestionService _questionService;
        /// <summary>
        /// Used only by the preview actions to load the answers that belong to a list of question
        /// ids.
        /// </summary>
        IAnswerService _answerService;
        /// <summary>
        /// Supplies the topics of a course and single topics by id for the topic comboboxes.
        /// </summary>
        ITopicService _topicService;
        /// <summary>
        /// Read only by Index, which loads the active question types for the view.
        /// </summary>
        ITypeQuestionService _typeQuestionService;
        /// <summary>
        /// Supplies the active difficulty levels that the grids and comboboxes offer as choices.
        /// </summary>
        ILevelQuestionService _levelQuestionService;
        /// <summary>
        /// Looks up the school a course belongs to, which the print and export previews require.
        /// </summary>
        ISchoolService _schoolService;
        /// <summary>
        /// Supplies courses for the session and the filters and the single course shown in
        /// previews.
        /// </summary>
        ICourseService _courseService;
        /// <summary>
        /// AutoMapper instance that turns entities into view models before they reach views or
        /// partials; every map call in this controller goes through it.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Only stores the injected services in fields. It does no queries and no validation, so
        /// every action depends on all eleven services being supplied.
        /// </summary>
        public ExamController(IExamService examService, ITopicService topicService, ITypeQuestionService typeQuestionService, ILevelQuestionService levelQuestionService, IAnswerService answerService, IQuestionService questionService, ITestService testService, ISchoolService schoolService, ICourseService courseService,
            IQuestionEssayService questionEssayService,
            IMapper mapper)
        {

            this._examService = examService;
            this._testService = testService;
            this._questionService = questionService;
            this._answerService = answerService;
            this._topicService = topicService;
            this._typeQuestionService = typeQuestionService;
            this._levelQuestionService = levelQuestionService;
            this._schoolService = schoolService;
            this._courseService = courseService;
            this._questionEssayService = questionEssayService;
            this._mapper = mapper;
        }
        /// <summary>
        /// Builds the main exam page. It caches the active courses in the session, fills the
        /// comboboxes for question types, levels and courses, and preloads topics only when the
        /// browser already has a course cookie.
        /// </summary>
        [Authorize]
        public ActionResult Index()
        {
            //tat ca menu
            ViewBag.Menu = "Exam";
            // Active courses are re-read on every visit, so the session list is refreshed each
            // time the page opens rather than built once.
            var courselist = _courseService.GetAllByActive(true);
            var courses = _mapper.Map<IEnumerable<Course>, IEnumerable<CourseViewModel>>(courselist);
            // Overwrites whatever course list the session held before; later code in this action
            // reads courses from the session, not from this local variable.
            SessionHelper.Information.Courses = courses.ToList();
            //combobox 
            if (SessionHelper.Information.Courses != null && SessionHelper.Information.Courses.Count() > 0)
            {
                // Takes the IDs of the cached courses, which here are the same active courses just
                // loaded, and queries them back as entities for the layout filter.
                var CouresSession = SessionHelper.Information.Courses.Select(x => x.ID).ToList();

                // The entity list, not the view-model list, feeds the layout filter, so the layout
                // view receives Course objects here.
                var coures = _courseService.GetAllByListID(CouresSession).ToList();
                if (coures.Count() > 0)
                {
                    // Left unset when no courses come back, so the layout filter view must handle
                    // a missing ViewBag entry.
                    ViewBag.CourseFilterLayoutData = coures;
                }
            }

            // Only active question types and levels are offered, and both are materialized with
            // ToList before the view enumerates them.
            var typeQuestionData = _typeQuestionService.GetAllByActive(true);
            ViewBag.TypeQuestionData = typeQuestionData.ToList();
            var levelQuestionData = _levelQuestionService.GetAllByActive(true);
            ViewBag.LevelQuestionData = levelQuestionData.ToList();
            //load danh sach khóa cho view bag
            ViewBag.CourseData = SessionHelper.Information.Courses;
            //danh sach topic theo khoa dau nhat ben tren combobox
            if (HttpContext.Request.Cookies["Course"] != null)
            {
                // The cookie value is the integer string written by SetCourseFilter. Int32.Parse
                // needs that form, and since Index has no catch, any parse exception escapes the
                // action.
                var topicfilter = _topicService.GetByCourse(Int32.Parse(HttpContext.Request.Cookies["Course"].Value));
                ViewBag.TopicFilterData = topicfilter.ToList();
            }
            return View();
        }
        /// <summary>
        /// Remembers the chosen course in a cookie and returns the topic combobox for it, so a
        /// later visit to Index can preload the same topics.
        /// </summary>
        [Authorize]
        public ActionResult SetCourseFilter(int course)
        {
            try
            {
                // Example: course 5 chosen at 09:00 server time gives cookie "Course"="5", valid
                // until 17:00 by DateTime.Now, which is local server time.
                HttpCookie course_data = new HttpCookie("Course", course.ToString());
                course_data.Expires = DateTime.Now.AddHours(8);
                // The cookie is added before the topics are queried, so it is still sent when the
                // topic query throws and the combobox renders empty.
                Response.Cookies.Add(course_data);
                var topicfilter = _topicService.GetByCourse(course);
                ViewBag.TopicFilterData = topicfilter.ToList();
                return PartialView("ComboboxTopicPartital");
            }
            catch (Exception e)
            {
                // Same partial as the success path but without ViewBag.TopicFilterData, so the
                // combobox view must accept a missing list.
                return PartialView("ComboboxTopicPartital");
            }
        }

        /// <summary>
        /// Renders the exam grid. The course only decides whether anything is shown and which
        /// topics the grid offers; the exam queries do not take the course. The active flag chooses
        /// active or inactive exams, filter limits them to the signed-in user's exams, and a
        /// non-empty search narrows them by text.
        /// </summary>
        [Authorize]
        public ActionResult GridExamPartial(bool active, int course, bool filter, string search)
        {
            try
            {
                // Course 0 means no course is selected; the grid then renders with no model and no
                // topic list.
                if (course != 0)
                {
                    // Topics of the course go to ViewBag for the grid's topic column or editor.
                    var topicList = _topicService.GetByCourse(course);
                    ViewBag.Topic = topicList.ToList();
                    //select map
                    if (search != null && search.Length > 0)
                    {
                        // Null and empty search strings take the same non-search branch. Example:
                        // search "" with filter=false ends at GetAllByActive(active).
                        if (filter)
                        {
                            // With filter on, only exams tied to User.Identity.Name are returned;
                            // the extra true argument is passed to the service unchanged.
                            var examsBySearchUser = _examService.GetUserByActiveAndSearch(active,User.Identity.Name,true, search).OrderByDescending(s => s.ID);
                            var modelBySearchUser = _mapper.Map<IEnumerable<Exam>, IEnumerable<ExamViewModel>>(examsBySearchUser);
                            return PartialView("GridExamPartial", modelBySearchUser);
                        }
                        else
                        {
                            // Without filter, the search runs over all exams with the given active
                            // flag, whoever created them.
                            var examsBySearch = _examService.GetAllByActiveAndSearch(active, search).OrderByDescending(s => s.ID);
                            var modelBySearch = _mapper.Map<IEnumerable<Exam>, IEnumerable<ExamViewModel>>(examsBySearch);
                            return PartialView("GridExamPartial", modelBySearch);
                        }
                        
                    }
                    else
                        if (filter)
                        {
                            // Same user restriction as the search branch above, but without any
                            // text filter.
                            var examsUser = _examService.GetUserByActive(active,User.Identity.Name,true).OrderByDescending(s => s.ID);
                            var modelUser = _mapper.Map<IEnumerable<Exam>, IEnumerable<ExamViewModel>>(examsUser);
                            return PartialView("GridExamPartial", modelUser);
                        }
                        else
                        {
                            // All four branches sort by ID descending, so the highest IDs come
                            // first in the grid.
                            var exams = _examService.GetAllByActive(active).OrderByDescending(s => s.ID);
                            var model = _mapper.Map<IEnumerable<Exam>, IEnumerable<ExamViewModel>>(exams);
                            return PartialView("GridExamPartial", model);
                        }
                }
                else
                {
                    // Reached when course is 0: the partial receives no model.
                    return PartialView("GridExamPartial");
                }

            }
            catch (Exception e)
            {
                // The exception text is shown in the grid's error area and the grid is rendered
                // empty.
                ViewData["EditError"] = e.Message;
                return PartialView("GridExamPartial");
            }
           
        }

        /// <summary>
        /// Deactivates an exam rather than removing its row, stamping who did it and when, and then
        /// redraws the grid. The reload passes an empty search, so a search the user had typed is
        /// not reapplied.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeleteExamPartial(ExamViewModel examViewModel, bool active, int course, bool filter)
        {
            try
            {
                // If no exam has this ID, the next line throws and the catch shows the exception
                // message above an empty-search grid.
                Exam old_entity = _examService.GetById(examViewModel.ID);
                old_entity.Active = false;
                old_entity.ActiveDate = DateTime.Now;
                old_entity.ActiveBy = User.Identity.Name;
                // The service returns a Result whose Status tells success and whose Notication
                // holds the failure text shown to the user.
                Result result = _examService.Update(old_entity);
                if (result.Status)
                    return GridExamPartial(active, course, filter, "");
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridExamPartial(active, course, filter, "");
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamPartial(active, course, filter, "");
            }

        }
        /// <summary>
        /// Hard-deletes an exam through the service, but only when a course is selected; with
        /// course 0 nothing is deleted and the call just returns the empty grid.
        /// </summary>
        [Authorize]
        public ActionResult RemoveDataExam(int id, int course, bool active, bool filter)
        {
            try
            {
                if (course != 0)
                {
                    // Delete is given only the ID; nothing in this action removes the exam's
                    // structure rows or tests first, unlike DeleteExamDefault.
                    var result = _examService.Delete(id);
                    if (result.Status)
                        return GridExamPartial(active, course, filter, "");
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridExamPartial(active, course, filter, "");
                    }
                }
                else
                    return GridExamPartial(active, course, filter, "");
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamPartial(active, course, filter, "");
            }
        }
        /// <summary>
        /// Reverses EditModesDeleteExamPartial: it sets Active back to true and records the user
        /// and time of reactivation in the same ActiveBy and ActiveDate fields.
        /// </summary>
        [Authorize]
        public ActionResult ActiveDataExam(int id, int course, bool active, bool filter, int topic)
        {
            try
            {
                if (course != 0)
                {
                    // As in the soft delete, a missing ID makes the assignment below throw and the
                    // catch reports the message.
                    var old_entity = _examService.GetById(id);
                    old_entity.Active = true;
                    old_entity.ActiveDate = DateTime.Now;
                    old_entity.ActiveBy = User.Identity.Name;
                    var result = _examService.Update(old_entity);
                    if (result.Status)
                        return GridExamPartial(active, course, filter, "");
                    else
                    {
                        ViewData["EditError"] = result.Notication;
                        return GridExamPartial(active, course, filter, "");
                    }
                }
                else
                    return GridExamPartial(active, course, filter, "");
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamPartial(active, course, filter, "");
            }
        }
        /// <summary>
        /// Topic combobox for the add-exam form. Only topics whose ID is greater than 1 are
        /// offered, while the edit combobox lists every topic of the course.
        /// </summary>
        [Authorize]
        public ActionResult ComboboxTopicAddExamPartital(int course)
        {
            try
            {
                // The ID filter runs in memory after GetByCourse returns, and ToList fixes the
                // result before the partial renders it.
                var topicList = _topicService.GetByCourse(course).Where(s => s.ID > 1).ToList();
                return PartialView("ComboboxTopicAddExamPartital", topicList);
            }
            catch (Exception e)
            {
                return PartialView("ComboboxTopicAddExamPartital");
            }
        }
        /// <summary>
        /// Topic combobox for the edit form; it applies no ID filter, so it can show topics the add
        /// form hides.
        /// </summary>
        [Authorize]
        public ActionResult ComboboxTopicEditExamPartital(int course)
        {
            try
            {
                var topicList = _topicService.GetByCourse(course).ToList();
                return PartialView("ComboboxTopicEditExamPartital", topicList);
            }
            catch (Exception e)
            {
                return PartialView("ComboboxTopicEditExamPartital");
            }
        }
        /// <summary>
        /// Structure grid for an exam: one row per topic and level with a question count, plus the
        /// lists the grid editors need.
        /// </summary>
        [Authorize]
        public ActionResult GridExamLevelPartial(int exam, int course)
        {
            try
            {
                var levelQuestion = _levelQuestionService.GetAllByActive(true);
                // Same ID > 1 topic filter as the add-exam combobox, so a row's topic editor
                // offers the same choices the add form did.
                var topics = _topicService.GetByCourse(course).Where(s => s.ID > 1).ToList();
                ViewBag.LevelQuestion = levelQuestion.ToList();
                ViewBag.TopicQuestion = topics;
                // Only active structure rows of the exam are listed; the first argument selects
                // active rows.
                var examlevelList = _examService.GetAllExamLevelByExam(true, exam);
                //select map
                var examlevelListView = _mapper.Map<IEnumerable<ExamLevel>, IEnumerable<ExamLevelViewModel>>(examlevelList);
                return PartialView("GridExamLevelPartial", examlevelListView);
            }
            catch (Exception e)
            {

                // On failure the partial gets no model and no error message is set.
                return PartialView("GridExamLevelPartial");
            }

        }
        /// <summary>
        /// Lists the essay questions attached to an exam. The course parameter is not used by the
        /// query.
        /// </summary>
        [Authorize]
        public ActionResult GridExamEssayLevelPartial(int exam, int course)
        {
            try
            {
                // Active essay questions of the exam only, the same flag convention as the
                // structure rows.
                var listQuesiontEssay = _questionEssayService.GetAllQuestionEssayByExam(true, exam);
                var listQuesiontEssayView = _mapper.Map<IEnumerable<QuestionEssay>, IEnumerable<QuestionEssay>>(listQuesiontEssay);
                return PartialView("GridExamEssayLevelPartial", listQuesiontEssayView);
            }
            catch (Exception e)
            {

                return PartialView("GridExamEssayLevelPartial");
            }

        }
        // Tạo cho từng loại câu hỏi để tránh lỗi khi submit
        [Authorize]
        public ActionResult EditModesAddNewExamLevelPartial(int topic, int exam, int course, int questionNB, int numberNB, int questionTH, int numberTH, int questionVD, int numberVD, int questionVDC, int numberVDC)
        {

            //nhan biet
            try
            {
                //nb
                if (numberNB != 0)
                {
                    //add tat ca number vào 
                    ExamLevel questionNBadd = new ExamLevel
                    {
                        ExamId = exam,
                        LevelId = questionNB,
                        Number = numberNB,
                        TopicId = topic
                    };
                    // Audit names are set on the row before it is saved. This action adds up to
                    // four structure rows, one per difficulty slot, each slot giving a level ID
                    // and a count; a count of 0 skips the slot.
                    questionNBadd.CreateBy = User.Identity.Name;
                    questionNBadd.ActiveBy = User.Identity.Name;
                    // No check against the number of questions available is made here, unlike the
                    // update and edit-add actions that compare the count with the bank before
                    // saving.
                    Result questionNBResult = _examService.AddExamLevel(questionNBadd);
                    // The first failing slot stops the action, but rows saved by earlier slots
                    // stay. Example: first slot saves, second fails, so one row remains and the
                    // client gets result 1 with the second slot's message.
                    if (!questionNBResult.Status)
                    {
                        return Json(new
                        {
                            result = 1,
                            message = questionNBResult.Notication
                        }, JsonRequestBehavior.AllowGet);
                    }
                }
                //th
                if (numberTH != 0)
                {
                    //add tat ca number vào 
                    ExamLevel questionTHadd = new ExamLevel
                    {
                        ExamId = exam,
                        LevelId = questionTH,
                        Number = numberTH,
                        TopicId = topic
                    };
                    // Same pattern as the first slot: only the level ID and count differ, and the
                    // topic and exam are shared by all four slots.
                    questionTHadd.CreateBy = User.Identity.Name;
                    questionTHadd.ActiveBy = User.Identity.Name;
                    Result questionTHResult = _examService.AddExamLevel(questionTHadd);
                    if (!questionTHResult.Status)
                    {
                        return Json(new
                        {
                            result = 1,
                            message = questionTHResult.Notication
                        }, JsonRequestBehavior.AllowGet);
                    }
                }

                //vd
                if (numberVD != 0)
                {
                    //add tat ca number vào 
                    ExamLevel questionVDadd = new ExamLevel
                    {
                        ExamId = exam,
                        LevelId = questionVD,
                        Number = numberVD,
                        TopicId = topic
                    };
                    // Third slot; as with the others it runs only when its count is non-zero and
                    // stops the whole action on failure.
                    questionVDadd.CreateBy = User.Identity.Name;
                    questionVDadd.ActiveBy = User.Identity.Name;
                    Result questionVDResult = _examService.AddExamLevel(questionVDadd);
                    if (!questionVDResult.Status)
                    {
                        return Json(new
                        {
                            result = 1,
                            message = questionVDResult.Notication
                        }, JsonRequestBehavior.AllowGet);
                    }
                }

                //vdc
                if (numberVDC != 0)
                {
                    //add tat ca number vào 
                    ExamLevel questionVDCadd = new ExamLevel
                    {
                        ExamId = exam,
                        LevelId = questionVDC,
                        Number = numberVDC,
                        TopicId = topic
                    };
                    // Fourth and last slot; once it passes or is skipped the action reports
                    // success.
                    questionVDCadd.CreateBy = User.Identity.Name;
                    questionVDCadd.ActiveBy = User.Identity.Name;
                    Result questionVDCResult = _examService.AddExamLevel(questionVDCadd);
                    if (!questionVDCResult.Status)
                    {
                        return Json(new
                        {
                            result = 1,
                            message = questionVDCResult.Notication
                        }, JsonRequestBehavior.AllowGet);
                    }
                }

                // Success is result 0; failure in this action uses result 1 rather than the -1
                // used by most other JSON actions.
                return Json(new
                {
                    result = 0
                }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                // Unlike the other paths of this action, an exception returns the structure grid
                // partial with the message in ViewData instead of JSON.
                ViewData["EditError"] = e.Message;
                return GridExamLevelPartial(exam, course);
            }

        }
        /// <summary>
        /// Updates one structure row from the grid editor. Checks run in this order: the row
        /// exists, the total points are valid when scoring by total, no other row has the same exam
        /// and level, and the bank holds enough questions; only then are exam, level and count
        /// saved.
        /// </summary>
        [Authorize]
        public ActionResult EditModesUpdateExamLevelPartial(ExamLevelViewModel examLevelViewModel, int exam, int course, int topic)
        {
            //check tính điểm
            int minSumPoint = 1;
            try
            {

                // The row ID comes from the posted view model, not from the exam parameter.
                var old_entity = _examService.GetExamLevelById(examLevelViewModel.ID);
                if (old_entity == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridExamLevelPartial(exam, course);
                }
                // When SumPoint is null, the lifted comparison null < 1 is false, so a missing
                // total passes this check and is turned into 0 on the next line.
                if (examLevelViewModel.TypePoint == 1)
                {
                    if (examLevelViewModel.SumPoint < minSumPoint)
                    {
                        ViewData["EditError"] = "Bạn chọn tính điểm theo tổng điểm, tổng điểm nhập không đúng";
                        return GridExamLevelPartial(exam, course);
                    }
                }
                // The default 0 is written only to the view model; SumPoint is not copied to the
                // entity below, so it does not reach the saved row here.
                if (!examLevelViewModel.SumPoint.HasValue) examLevelViewModel.SumPoint = 0;
                // The duplicate lookup uses the exam ID posted in the view model, while the save
                // below uses the exam parameter.
                var olddataquestion = _examService.GetExamLevelByExam(true, examLevelViewModel.ExamId, examLevelViewModel.LevelId);
                // Finding the row being edited itself is allowed; any other active row with the
                // same exam and level blocks the update. Example: editing row 7 while row 9 holds
                // the same level gives the duplicate error.
                if (olddataquestion != null)
                    if (olddataquestion.ID != old_entity.ID)
                    {
                        ViewData["EditError"] = "Đã có độ khó này không thể thêm nữa";
                        return GridExamLevelPartial(exam, course);
                    }
                // Type 0 counts the shared question bank; any other value counts only questions
                // owned by the signed-in user.
                if (examLevelViewModel.Type == 0)
                {
                    //check tiếp số lượng câu hỏi có trong bộ sưu tập
                    var questioninex = _questionService.GetAllByActiveAndCourseTopicLevel(true, course, topic, examLevelViewModel.LevelId).Count();
                    // Example: asking for 10 questions of a level when the bank holds 8 gives the
                    // not-enough-questions error, and the row is left unchanged.
                    if (examLevelViewModel.Number > questioninex)
                    {
                        ViewData["EditError"] = "Số câu hỏi của độ khó này không đủ";
                        return GridExamLevelPartial(exam, course);
                    }
                    else
                    {
                        // Only exam, level and count are copied; the row's topic and scoring
                        // fields keep their stored values.
                        old_entity.ExamId = exam;
                        old_entity.LevelId = examLevelViewModel.LevelId;
                        old_entity.Number = examLevelViewModel.Number;
                        Result questiontype = _examService.UpdateExamLevel(old_entity);
                        if (!questiontype.Status)
                        {
                            ViewData["EditError"] = questiontype.Notication;
                            return GridExamLevelPartial(exam, course);
                        }
                        else
                        {
                            return GridExamLevelPartial(exam, course);
                        }
                    }
                }
                else
                {
                    //check tiếp số lượng câu hỏi có trong kho của user
                    var questioninex = _questionService.GetUserByActiveAndCourseTopicLevel(true, course, topic, examLevelViewModel.LevelId, User.Identity.Name, true).Count();
                    if (examLevelViewModel.Number > questioninex)
                    {
                        ViewData["EditError"] = "Số câu hỏi của độ khó này không đủ";
                        return GridExamLevelPartial(exam, course);
                    }
                    else
                    {
                        // Same three fields copied as in the shared-bank branch.
                        old_entity.ExamId = exam;
                        old_entity.LevelId = examLevelViewModel.LevelId;
                        old_entity.Number = examLevelViewModel.Number;
                        Result questiontype = _examService.UpdateExamLevel(old_entity);
                        if (!questiontype.Status)
                        {
                            ViewData["EditError"] = questiontype.Notication;
                            return GridExamLevelPartial(exam, course);
                        }
                        else
                        {
                            return GridExamLevelPartial(exam, course);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamLevelPartial(exam, course);
            }

        }
        /// <summary>
        /// Removes one structure row after confirming that it exists, then redraws the structure
        /// grid.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeleteExamLevelPartial(ExamLevelViewModel examLevelViewModel, int exam, int course)
        {
            try
            {
                // A lookup before deleting lets a missing row get a specific message instead of
                // relying on the service's Result.
                var old_entity = _examService.GetExamLevelById(examLevelViewModel.ID);
                if (old_entity == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridExamLevelPartial(exam, course);
                }
                // The delete is keyed by the view-model ID, the same ID just looked up.
                Result result = _examService.DeleteExamLevel(examLevelViewModel.ID);
                if (result.Status)
                {
                    return GridExamLevelPartial(exam, course);

                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridExamLevelPartial(exam, course);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamLevelPartial(exam, course);
            }
        }
        /// <summary>
        /// Structure grid used on the edit screen; unlike GridExamLevelPartial it sets no topic
        /// list in ViewBag.
        /// </summary>
        [Authorize]
        public ActionResult GridExamLevelEditPartial(int exam, int course)
        {
            try
            {
                var levelQuestion = _levelQuestionService.GetAllByActive(true);
                ViewBag.LevelQuestion = levelQuestion.ToList();
                // Same active-row query as the add-screen grid, so both screens list the same rows
                // for an exam.
                var examlevelList = _examService.GetAllExamLevelByExam(true, exam);
                //select map
                var examlevelListView = _mapper.Map<IEnumerable<ExamLevel>, IEnumerable<ExamLevelViewModel>>(examlevelList);
                return PartialView("GridExamLevelEditPartial", examlevelListView);
            }
            catch (Exception e)
            {

                return PartialView("GridExamLevelEditPartial");
            }

        }
        /// <summary>
        /// Adds one structure row from the edit-screen grid. It refuses a level the exam already
        /// has, validates the total points, and checks the bank holds enough questions before
        /// saving.
        /// </summary>
        [Authorize]
        public ActionResult EditModesAddNewExamLevelEditPartial(ExamLevelViewModel examLevelViewModel, int exam, int course, int topic)
        {
            //check tính điểm
            int minSumPoint = 1;
            try
            {
                // Any existing active row with this exam and level blocks the add, even a row from
                // a different topic, because the lookup takes no topic.
                var olddataquestion = _examService.GetExamLevelByExam(true, examLevelViewModel.ExamId, examLevelViewModel.LevelId);
                if (olddataquestion != null)
                {
                    ViewData["EditError"] = "Đã có độ khó này không thể thêm nữa";
                    return GridExamLevelEditPartial(exam, course);
                }
                // As in the update action, a null SumPoint passes this check because null < 1 is
                // false.
                if (examLevelViewModel.TypePoint == 1)
                {
                    if (examLevelViewModel.SumPoint < minSumPoint)
                    {
                        ViewData["EditError"] = "Bạn chọn tính điểm theo tổng điểm, tổng điểm nhập không đúng";
                        return GridExamLevelEditPartial(exam, course);
                    }
                }
                // The defaulted SumPoint is not copied into the new row below.
                if (!examLevelViewModel.SumPoint.HasValue) examLevelViewModel.SumPoint = 0;
                //check từng loại số lượng câu héoir đã nhồi trong kho bộ câu hỏi
                if (examLevelViewModel.Type == 0)
                {
                    //check tiếp số lượng câu hỏi có trong bộ sưu tập
                    var questioninex = _questionService.GetAllByActiveAndCourseTopicLevel(true, course, topic, examLevelViewModel.LevelId).Count();
                    // Example: Number 5 with 5 matching questions passes, because only a strictly
                    // larger request is refused.
                    if (examLevelViewModel.Number > questioninex)
                    {
                        ViewData["EditError"] = "Số câu hỏi của độ khó này không đủ";
                        return GridExamLevelEditPartial(exam, course);
                    }
                    else
                    {
                        // The new row takes exam, level, count and topic from the request; no
                        // CreateBy or ActiveBy is set here, unlike the four-slot add action.
                        ExamLevel question = new ExamLevel
                        {
                            ExamId = exam,
                            LevelId = examLevelViewModel.LevelId,
                            Number = examLevelViewModel.Number,
                            TopicId = topic
                        };
                        // A failed Result keeps the user on the same grid with the service's
                        // message.
                        Result questiontype = _examService.AddExamLevel(question);
                        if (questiontype.Status)
                        {
                            return GridExamLevelEditPartial(exam, course);
                        }
                        else
                        {
                            ViewData["EditError"] = questiontype.Notication;
                            return GridExamLevelEditPartial(exam, course);
                        }
                    }
                }
                else
                {
                    //check tiếp số lượng câu hỏi có trong kho của user
                    var questioninex = _questionService.GetUserByActiveAndCourseTopicLevel(true, course, topic,examLevelViewModel.LevelId,User.Identity.Name,true).Count();
                    if (examLevelViewModel.Number > questioninex)
                    {
                        ViewData["EditError"] = "Số câu hỏi của độ khó này không đủ";
                        return GridExamLevelEditPartial(exam, course);
                    }
                    else
                    {
                        // Same row shape as in the shared-bank branch.
                        ExamLevel question = new ExamLevel
                        {
                            ExamId = exam,
                            LevelId = examLevelViewModel.LevelId,
                            Number = examLevelViewModel.Number,
                            TopicId = topic
                        };
                        Result questiontype = _examService.AddExamLevel(question);
                        if (questiontype.Status)
                        {
                            return GridExamLevelEditPartial(exam, course);
                        }
                        else
                        {
                            ViewData["EditError"] = questiontype.Notication;
                            return GridExamLevelEditPartial(exam, course);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamLevelEditPartial(exam, course);
            }

        }
        /// <summary>
        /// Edit-screen counterpart of EditModesUpdateExamLevelPartial, with the same checks in the
        /// same order; it redraws the edit-screen grid instead.
        /// </summary>
        [Authorize]
        public ActionResult EditModesUpdateExamLevelEditPartial(ExamLevelViewModel examLevelViewModel, int exam, int course, int topic)
        {
            //check tính điểm
            int minSumPoint = 1;
            try
            {
                // A missing row stops the update with the not-found message before any other check
                // runs.
                var old_entity = _examService.GetExamLevelById(examLevelViewModel.ID);
                if (old_entity == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridExamLevelEditPartial(exam, course);
                }
                // Only TypePoint 1 requires a total; other values skip the check.
                if (examLevelViewModel.TypePoint == 1)
                {
                    if (examLevelViewModel.SumPoint < minSumPoint)
                    {
                        ViewData["EditError"] = "Bạn chọn tính điểm theo tổng điểm, tổng điểm nhập không đúng";
                        return GridExamLevelEditPartial(exam, course);
                    }
                }
                if (!examLevelViewModel.SumPoint.HasValue) examLevelViewModel.SumPoint = 0;
                // The duplicate check uses the posted exam ID and level, as in the add-screen
                // update.
                var olddataquestion = _examService.GetExamLevelByExam(true, examLevelViewModel.ExamId, examLevelViewModel.LevelId);
                // The row being edited may keep its own level; only a different row with the same
                // level blocks it.
                if (olddataquestion != null)
                    if (olddataquestion.ID != old_entity.ID)
                    {
                        ViewData["EditError"] = "Đã có độ khó này không thể thêm nữa";
                        return GridExamLevelEditPartial(exam, course);
                    }
                // Type 0 counts the shared bank, anything else the user's own questions.
                if (examLevelViewModel.Type == 0)
                {
                    //check tiếp số lượng câu hỏi có trong bộ sưu tập
                    var questioninex = _questionService.GetAllByActiveAndCourseTopicLevel(true, course, topic, examLevelViewModel.LevelId).Count();
                    if (examLevelViewModel.Number > questioninex)
                    {
                        ViewData["EditError"] = "Số câu hỏi của độ khó này không đủ";
                        return GridExamLevelEditPartial(exam, course);
                    }
                    else
                    {
                        // Only exam, level and count change; the topic is not updated.
                        old_entity.ExamId = exam;
                        old_entity.LevelId = examLevelViewModel.LevelId;
                        old_entity.Number = examLevelViewModel.Number;
                        Result questiontype = _examService.UpdateExamLevel(old_entity);
                        if (!questiontype.Status)
                        {
                            ViewData["EditError"] = questiontype.Notication;
                            return GridExamLevelEditPartial(exam, course);
                        }
                        else
                        {
                            return GridExamLevelEditPartial(exam, course);
                        }
                    }
                }
                else
                {
                    //check tiếp số lượng câu hỏi có trong kho của user
                    var questioninex = _questionService.GetUserByActiveAndCourseTopicLevel(true, course, topic, examLevelViewModel.LevelId, User.Identity.Name, true).Count();
                    if (examLevelViewModel.Number > questioninex)
                    {
                        ViewData["EditError"] = "Số câu hỏi của độ khó này không đủ";
                        return GridExamLevelEditPartial(exam, course);
                    }
                    else
                    {
                        // Same three fields copied as in the shared-bank branch.
                        old_entity.ExamId = exam;
                        old_entity.LevelId = examLevelViewModel.LevelId;
                        old_entity.Number = examLevelViewModel.Number;
                        Result questiontype = _examService.UpdateExamLevel(old_entity);
                        if (!questiontype.Status)
                        {
                            ViewData["EditError"] = questiontype.Notication;
                            return GridExamLevelEditPartial(exam, course);
                        }
                        else
                        {
                            return GridExamLevelEditPartial(exam, course);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamLevelEditPartial(exam, course);
            }

        }
        /// <summary>
        /// Edit-screen counterpart of EditModesDeleteExamLevelPartial; the topic parameter is not
        /// used.
        /// </summary>
        [Authorize]
        public ActionResult EditModesDeleteExamLevelEditPartial(ExamLevelViewModel examLevelViewModel, int exam, int course, int topic)
        {
            try
            {
                // Existence check before delete, as on the add screen.
                var old_entity = _examService.GetExamLevelById(examLevelViewModel.ID);
                if (old_entity == null)
                {
                    ViewData["EditError"] = "Không tồn tại dữ liệu này";
                    return GridExamLevelEditPartial(exam, course);
                }
                // The Result decides between a plain redraw and a redraw with the service's
                // message.
                Result result = _examService.DeleteExamLevel(examLevelViewModel.ID);
                if (result.Status)
                {
                    return GridExamLevelEditPartial(exam, course);

                }
                else
                {
                    ViewData["EditError"] = result.Notication;
                    return GridExamLevelEditPartial(exam, course);
                }
            }
            catch (Exception e)
            {
                ViewData["EditError"] = e.Message;
                return GridExamLevelEditPartial(exam, course);
            }
        }

        /// <summary>
        /// Returns as JSON the course a topic belongs to, so the client can select the matching
        /// course for an existing topic.
        /// </summary>
        [Authorize]
        public ActionResult LoadCourseEditByTopic(int topic)
        {
            try
            {
                // A null topic gives result -1 with a not-found message instead of throwing.
                var topicmodel = _topicService.GetById(topic);
                if (topicmodel != null)
                    return Json(new
                    {
                        result = 0,
                        message = "Thao tác thành công",
                        course = topicmodel.CourseId
                    }, JsonRequestBehavior.AllowGet);
                else
                    return Json(new
                    {
                        result = -1,
                        message = "Không tồn tại dữ liệu chủ đề này"
                    }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }


        /// <summary>
        /// Creates a placeholder exam and returns its new ID, so structure rows and essay questions
        /// have an exam to attach to before AddExam fills in the real name, count and time.
        /// </summary>
        [Authorize]
        public ActionResult CreateExamDefault(int course, int topic)
        {
            try
            {
                // This starting value is replaced on success, and on failure the action returns
                // first, so "TEST" never reaches the saved Code.
                string code = "TEST";
                // The code is generated from the topic ID; the course parameter is not used.
                var checkcode = _examService.GetCode(topic);
                if (checkcode.Status)
                {
                    code = checkcode.IDString;
                }
                else
                {
                    return Json(new
                    {
                        result = -1,
                        message = "Tạo mã bộ đề không thành công: " + checkcode.Notication
                    }, JsonRequestBehavior.AllowGet);
                }
                // The placeholder has no tests (NumberTest 0) and no time limit value (Time 0)
                // until AddExam or EditExam overwrites them.
                var examadd = new Exam
                {
                    Name = "TEST",
                    Code = code,
                    NumberTest = 0,
                    Time = 0
                };
                examadd.CreateBy = User.Identity.Name;
                examadd.ActiveBy = User.Identity.Name;
                // On success the Result carries the new row's ID, which the client needs for all
                // later calls on this exam.
                Result result = _examService.Add(examadd);
                if (result.Status)
                {
                    return Json(new
                    {
                        result = 0,
                        message = "Thao tác thành công",
                        id = result.ID
                    }, JsonRequestBehavior.AllowGet);

                }
                else
                {
                    return Json(new
                    {
                        result = -1,
                        message = result.Notication
                    }, JsonRequestBehavior.AllowGet);
                }


            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Deletes an exam after first clearing its structure rows; if clearing fails the exam is
        /// left in place and nothing else is removed.
        /// </summary>
        [Authorize]
        public ActionResult DeleteExamDefault(int id)
        {
            try
            {
                // A missing exam gives a not-found message rather than an exception.
                var exam = _examService.GetById(id);
                if (exam != null)
                {
                    //reset cơ cấu đề
                    var check_exam_level = _examService.ClearExamLevelToExam(exam.ID);
                    if (check_exam_level)
                    {
                        // Only this step returns a Result, whose Notication is appended to the
                        // error text.
                        var resultExam = _examService.Delete(exam.ID);
                        if (resultExam.Status)
                        {
                            return Json(new
                            {
                                result = 0,
                                message = "Thao tác thành công"
                            }, JsonRequestBehavior.AllowGet);
                        }
                        else
                            return Json(new
                            {
                                result = -1,
                                message = "Xóa bộ đề không thành công: " + resultExam.Notication
                            }, JsonRequestBehavior.AllowGet);
                    }
                    else
                        return Json(new
                        {
                            result = -1,
                            message = "Xóa cơ cấu câu hỏi của bộ đề không thành công"
                        }, JsonRequestBehavior.AllowGet);
                }
                else
                    return Json(new
                    {
                        result = -1,
                        message = "Không tồn tại thông tin bộ đề"
                    }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Loads the question library for a course and topic into a partial; by 0 selects the
        /// shared bank and any other value selects the signed-in user's questions.
        /// </summary>
        [Authorize]
        public ActionResult LoadLibraryQuestion(int course, int topic, int by)
        {
            try
            {
                var levelQuestion = _levelQuestionService.GetAllByActive(true);
                ViewBag.LevelQuestionData = levelQuestion.ToList();

                if (by == 0)
                {
                    // Both branches keep only active questions, and they filter in memory after
                    // the service returns.
                    var question = _questionService.GetAllByActiveAndCourseTopic(course, topic).Where(x => x.Active).ToList();
                    var questionviewmodel = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(question);
                    return PartialView("ContentLibraryQuestionPartital", questionviewmodel.ToList());
                }
                else
                {
                    // User-owned questions, filtered to active in memory as in the shared branch.
                    var question = _questionService.GetUserByActiveAndCourseTopic(course, topic,User.Identity.Name).Where(x => x.Active).ToList();
                    var questionviewmodel = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(question);
                    return PartialView("ContentLibraryQuestionPartital", questionviewmodel.ToList());
                }
            }
            catch (Exception e)
            {
                // On failure the partial gets no model, though the level list may already be in
                // ViewBag.
                return PartialView("ContentLibraryQuestionPartital");
            }
        }
        /// <summary>
        /// Saves an exam's name, test count, time, view and points, then generates its tests. One
        /// shared draw of questions per structure row is attached to the first test, and every
        /// further test gets the same question IDs. Any failure after the exam is updated calls
        /// ClearAllTestByExam before returning -1.
        /// </summary>
        [Authorize]
        public ActionResult AddExam(int id, int course, int[] topic, string name, int number, int time, string view, int pointChoice, int pointEssay)
        {
            //thêm đề conj

            try
            {
                // An unknown exam ID is refused before anything is written.
                var exam = _examService.GetById(id);
                if (exam == null)
                    return Json(new
                    {
                        result = -1,
                        message = "Chưa tồn tại dữ liệu bộ đề"
                    }, JsonRequestBehavior.AllowGet);
                // Essay and structure rows are both loaded because either one is enough to pass
                // the gate below.
                var lstexamessaylevel = _questionEssayService.GetAllQuestionEssayByExam(true, id);
                var lstexamlevel = _examService.GetAllExamLevelByExam(true, id);
                // With essay questions but no structure rows the gate passes, the draw loop below
                // has nothing to iterate, and the first test is given an empty question list.
                if (lstexamlevel.Count() > 0 || lstexamessaylevel.Count() > 0)
                {
                    exam.Name = name;
                    exam.NumberTest = number;
                    exam.View = view;
                    exam.Time = time;
                    exam.PointChoice = pointChoice;
                    exam.PointEssay = pointEssay;
                    exam.CreateBy = User.Identity.Name;
                    exam.CreateDate = DateTime.Now;
                    // The exam's own fields are saved before any test exists, so if generation
                    // fails later those fields keep their new values.
                    Result result = _examService.Update(exam);
                    if (result.Status)
                    {
                        //Tạo đề con
                        List<ExamTest> lstexamtest = new List<ExamTest>();
                        // One list collects the questions for every structure row, so a question
                        // drawn for one row is never drawn again for another.
                        List<TestQuestion> lsttestquestion = new List<TestQuestion>();
                        // The loop runs from 0 to number inclusive. Example: number = 3 gives 4
                        // tests; index 0 receives the drawn questions and indexes 1 to 3 receive
                        // copies.
                        for (int i = 0; i <= number; i++)
                        {
                            // If the service cannot produce a new test code, the exam's own code
                            // is used as the test name.
                            string codeExam = exam.Code;
                            var resultnewID = _testService.GetCode(exam.ID, exam.Code);
                            if (resultnewID.Status)
                            {
                                codeExam = resultnewID.IDString;
                            }
                            Test test = new Test
                            {
                                Name = codeExam,
                                Description = exam.Name,
                                View = view,
                                Time = time,
                            };
                            test.CreateBy = User.Identity.Name;
                            test.ActiveBy = User.Identity.Name;
                            // Each test is saved on its own, so tests created before a failure
                            // exist until ClearAllTestByExam runs.
                            Result resultctest = _testService.Add(test);
                            if (resultctest.Status)
                            {
                                // The link rows are only collected here; they are written later by
                                // AddTestToExam.
                                lstexamtest.Add(new ExamTest { ExamId = exam.ID, TestId = resultctest.ID });

                            }
                            else
                            {
                                //xoa tat ca cac bản ghi trung lap
                                _testService.ClearAllTestByExam(exam.ID);
                                return Json(new
                                {
                                    result = -1,
                                    message = "Tạo đề con không thành công"
                                }, JsonRequestBehavior.AllowGet);
                            }
                        }
                        // Each structure row draws from the shared bank for its own topic and
                        // level, whatever the row's Type, using the course passed in the request.
                        foreach (var item in lstexamlevel)
                        {
                            //vc
                            int number_random = 0;
                            var question_vc = _questionService.GetAllByActiveAndCourseTopicLevel(true, course, item.TopicId, item.LevelId).ToList();
                            // Only candidates not already drawn are counted, which guarantees the
                            // random loop below can finish. Example: a row needs 5, the pool has
                            // 7, but 3 were drawn by an earlier row, so 4 remain and generation
                            // stops with the not-enough-questions error.
                            if (item.Number > question_vc.Count(x => !SameValueQuestion(lsttestquestion, x.ID)))
                            {
                                _testService.ClearAllTestByExam(exam.ID);
                                return Json(new
                                {
                                    result = -1,
                                    message = "Số câu hỏi của độ khó này không đủ"
                                }, JsonRequestBehavior.AllowGet);
                            }
                            // Rejection sampling: pick a random index and keep it only when the
                            // question is not yet in the list, until the row's count is reached.
                            while (number_random < item.Number)
                            {
                                // A new Random is created for every pick, and the upper bound is
                                // exclusive, so the index always lies within question_vc.
                                int index_vc = new Random().Next(0, question_vc.Count());
                                if (!SameValueQuestion(lsttestquestion, question_vc[index_vc].ID))
                                {
                                    // Each draw is appended to the shared list, so later rows and
                                    // the duplicate checks see it.
                                    lsttestquestion.Add(new TestQuestion { QuestionId = question_vc[index_vc].ID, TestId = lstexamtest[0].ID });
                                    number_random++;
                                }
                            }
                        }

                        // All drawn questions go to the first generated test, identified by its
                        // TestId.
                        if (!_testService.AddQuestionToTest(lsttestquestion, lstexamtest[0].TestId))
                        {
                            _testService.ClearAllTestByExam(exam.ID);
                            return Json(new
                            {
                                result = -1,
                                message = "Trộn câu hỏi vào đề gốc không thành công"
                            }, JsonRequestBehavior.AllowGet);
                        }
                        //Trộn câu hỏi vào đề con
                        for (int i = 1; i < lstexamtest.Count(); i++)
                        {
                            // Every test after the first gets the same question IDs, retargeted to
                            // its own TestId; the service call is named for random placement.
                            List<TestQuestion> lsttestquestionrd = new List<TestQuestion>();
                            for (int j = 0; j < lsttestquestion.Count(); j++)
                            {
                                lsttestquestionrd.Add(new TestQuestion { QuestionId = lsttestquestion[j].QuestionId, TestId = lstexamtest[i].TestId });
                            }
                            // A failure on any later test clears all tests of the exam, including
                            // the first, which was already filled.
                            if (!_testService.AddQuestionRandomToTest(lsttestquestionrd, lstexamtest[i].TestId))
                            {
                                _testService.ClearAllTestByExam(exam.ID);
                                return Json(new
                                {
                                    result = -1,
                                    message = "Trộn câu hỏi vào đề con không thành công"
                                }, JsonRequestBehavior.AllowGet);
                            }
                        }
                        //Bỏ đề con vào bộ đề
                        if (!_testService.AddTestToExam(lstexamtest, exam.ID))
                        {
                            // The exam-to-test links are written last, after every test has its
                            // questions.
                            _testService.ClearAllTestByExam(exam.ID);
                            return Json(new
                            {
                                result = -1,
                                message = "Đưa đề con vào bộ đề không thành công"
                            }, JsonRequestBehavior.AllowGet);
                        }
                        // Success is reported only once the tests, their questions and their links
                        // to the exam are all saved.
                        return Json(new
                        {
                            result = 0,
                            message = "Thao tác thành công"
                        }, JsonRequestBehavior.AllowGet);
                    }
                    else
                        return Json(new
                        {
                            result = -1,
                            message = "Tạo đề chưa thành công: " + result.Notication
                        }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // Neither structure rows nor essay questions exist, so no test is generated
                    // and the exam is not updated.
                    return Json(new
                    {
                        result = -1,
                        message = "Chưa phân bổ cơ cấu đề"
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Lists the tests of an exam and passes the course and exam IDs to the partial through
        /// ViewBag for its follow-up actions.
        /// </summary>
        [Authorize]
        public ActionResult LoadTestByExam(int id, int course)
        {
            try
            {
                // GetTestByExam reads the tests linked to the exam by AddTestToExam.
                var list = _testService.GetTestByExam(id);
                var listview = _mapper.Map<IEnumerable<Test>, IEnumerable<TestViewModel>>(list);
                ViewBag.IDCourse = course;
                ViewBag.IDExam = id;
                return PartialView("ContentTestPartital", listview);
            }
            catch (Exception e)
            {
                return PartialView("ContentTestPartital");
            }
        }

        /// <summary>
        /// Builds the print preview of one test. It loads the test's questions one by one and
        /// groups them by question type and by level with summed points. The name's second
        /// dash-separated part becomes the displayed title. The view gets a model only when the
        /// test has questions, the course and school exist, and answers were found.
        /// </summary>
        [Authorize]
        public ActionResult PreViewPrint(int id, string name, string description, int time, string view, int course, int exam, int type)
        {
            try
            {
                // Only IDs come back here; each question is then fetched on its own in the loop
                // below.
                var questionIds = _questionService.GetIdQuestionbyTest(id);
                List<Question> questions = new List<Question>();
                var coures = _courseService.GetById(course);
                // The school is found through the course, so a course without a school yields the
                // model-less view.
                var school = _schoolService.GetByCourse(course);
                foreach (var item in questionIds)
                {
                    var question = _questionService.GetById(item);
                    questions.Add(question);
                }
                // All three must be present; otherwise the view renders with no model and no
                // ViewBag data from this action.
                if (questions.Count() > 0 && school != null && coures != null)
                {
                    ViewBag.QuestionDetailData = questions;
                    // These IDs are used later to load every answer of the test's questions in a
                    // single call.
                    List<int> loadedQuestionIds = questions.ToList().Select(x => x.ID).ToList();
                    //lay type question group
                    var typequestion = questions.ToList().Select(x => x.TypeQuestion).Distinct();
                    // Distinct works on the LevelQuestion objects as returned with the questions,
                    // giving one group per distinct level object.
                    var Levelquestion = questions.ToList().Select(x => x.LevelQuestion).Distinct();
                    var examLevel = _examService.GetAllExamLevelByExam(true, exam).ToList();
                    var examLevelEssay = _questionEssayService.GetAllQuestionEssayByExam(true, exam).ToList();
                    List<TypeQuestionGlobal> TypeQuestionGlobalGroup = new List<TypeQuestionGlobal>();
                    List<LevelQuestionGlobal> LevelQuestionGlobalGroup = new List<LevelQuestionGlobal>();

                    //tinh so cac diem
                    foreach (var item in typequestion)
                    {
                        // Groups the test's questions by type and sums their Point values.
                        // Example: three questions of one type worth 1, 1 and 2 give that type
                        // Point 4.
                        var resultby = questions.ToList().Where(x => x.TypeId == item.ID).ToList();
                        var ponitsum = resultby.Sum(x => x.Point);
                        //xác dinh loai tu luan

                        if (examLevel.Count > 0)
                        {
                            //lay ket qua
                            var dataExamlevel = examLevel.ToList().Where(x => x.LevelQuestion.TypeId == item.ID).ToList();
                        }
                        // The question view models of a group travel inside the group so the view
                        // can print them under their type heading.
                        var question = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(resultby);
                        TypeQuestionGlobalGroup.Add(new TypeQuestionGlobal
                        {
                            ID = item.ID,
                            Name = item.Name,
                            Choice = item.Choice,
                            Point = ponitsum,
                            DisplayOrder = item.DisplayOrder,
                            Questions = question.ToList()
                        });
                    }

                    // Example: name "ABC-101" splits into ["ABC", "101"], giving title "101"; a
                    // name without a dash is used whole.
                    string test = name;
                    string[] subs = name.Split('-');
                    if (subs.Length > 1)
                    {
                        test = subs[1];
                    }
                    //lay diem của ccacs thanh phan cau hoi
                    foreach (var item in Levelquestion)
                    {
                        // Same grouping as above but by level; each level group also carries its
                        // type's ID and name read from the level's TypeQuestion.
                        var resultby = questions.ToList().Where(x => x.LevelId == item.ID).ToList();
                        var ponitsum = resultby.Sum(x => x.Point);
                        // TypeScore is filled with this local value for every level group.
                        int typescore = 0;
                        var question = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(resultby);
                        LevelQuestionGlobalGroup.Add(new LevelQuestionGlobal
                        {
                            ID = item.ID,
                            Name = item.Name,
                            TypeId = item.TypeQuestion.ID,
                            TypeName = item.TypeQuestion.Name,
                            Point = ponitsum,
                            DisplayOrder = item.DisplayOrder,
                            Questions = question.ToList(),
                            TypeScore = typescore
                        });
                    }

                    //lay ket qua cua data
                    var lstansweruser = _answerService.GetAllByListQuestion(loadedQuestionIds);
                    // No answers for the test's questions means the view gets no model, although
                    // ViewBag.QuestionDetailData is already set.
                    if (lstansweruser.Count() > 0)
                    {
                        var resultview = _mapper.Map<IEnumerable<Answer>, IEnumerable<AnswerViewModel>>(lstansweruser);
                        //gan lai 
                        if (subs.Length > 1)
                        {
                            test = subs[1];
                        }
                        // This Test is built only for display from the request values and is never
                        // saved.
                        Test DataTest = new Test
                        {
                            ID = id,
                            Name = test,
                            Description = description,
                            Time = time,
                            View = view
                        };
                        ViewBag.CourseData = coures;
                        ViewBag.TestData = DataTest;
                        ViewBag.QuestionEssay = examLevelEssay;
                        ViewBag.ShoolData = school;
                        //asscending
                        ViewBag.TypeQuestionData = TypeQuestionGlobalGroup.OrderBy(x => x.DisplayOrder).ToList();
                        ViewBag.ChildQuestion = questions;
                        ViewBag.LevelQuestionData = LevelQuestionGlobalGroup.OrderBy(x => x.DisplayOrder).ToList();
                        //lay diem theo dữ liệu da luu lai
                        Exam ExamView = _examService.GetById(exam);
                        // The point values come from the stored exam; if the exam ID is unknown,
                        // ExamView is null, the access throws and the catch returns the model-less
                        // view.
                        ViewBag.PointChoice = ExamView.PointChoice;
                        ViewBag.PointEssay = ExamView.PointEssay;
                        // ExamLevelData is set only when the exam has active structure rows.
                        if (examLevel.Count() > 0)
                        {
                            ViewBag.ExamLevelData = examLevel;
                        }
                        // The type argument is passed through unchanged for the view to read.
                        ViewBag.TypeExport = type;
                        return View("PreViewPrint", resultview.ToList());
                    }
                    else
                        return View("PreViewPrint");
                }

                else
                    return View("PreViewPrint");

            }
            catch (Exception e)
            {
                // Any exception gives the same empty view as the guard branches.
                return View("PreViewPrint");
            }
        }

        /// <summary>
        /// Export counterpart of PreViewPrint: it runs the same loading, grouping and title steps
        /// and renders the PreViewExport view instead.
        /// </summary>
        [Authorize]
        public ActionResult PreViewExport(int id, string name, string description, int time, string view, int course, int exam, int type)
        {
            try
            {
                // Question IDs of the test, each resolved by its own GetById call below.
                var questionIds = _questionService.GetIdQuestionbyTest(id);
                List<Question> questions = new List<Question>();
                var coures = _courseService.GetById(course);
                var school = _schoolService.GetByCourse(course);
                foreach (var item in questionIds)
                {
                    var question = _questionService.GetById(item);
                    questions.Add(question);
                }
                // Same three conditions as the print preview decide between the full view and an
                // empty one.
                if (questions.Count() > 0 && school != null && coures != null)
                {
                    ViewBag.QuestionDetailData = questions;
                    List<int> loadedQuestionIds = questions.ToList().Select(x => x.ID).ToList();
                    //lay type question group
                    var typequestion = questions.ToList().Select(x => x.TypeQuestion).Distinct();
                    var Levelquestion = questions.ToList().Select(x => x.LevelQuestion).Distinct();
                    var examLevel = _examService.GetAllExamLevelByExam(true, exam).ToList();
                    var examLevelEssay = _questionEssayService.GetAllQuestionEssayByExam(true, exam).ToList();
                    List<TypeQuestionGlobal> TypeQuestionGlobalGroup = new List<TypeQuestionGlobal>();
                    List<LevelQuestionGlobal> LevelQuestionGlobalGroup = new List<LevelQuestionGlobal>();

                    //tinh so cac diem
                    foreach (var item in typequestion)
                    {
                        // Points per type are summed over the test's questions of that type.
                        var resultby = questions.ToList().Where(x => x.TypeId == item.ID).ToList();
                        var ponitsum = resultby.Sum(x => x.Point);
                        //xác dinh loai tu luan

                        if (examLevel.Count > 0)
                        {
                            //lay ket qua
                            var dataExamlevel = examLevel.ToList().Where(x => x.LevelQuestion.TypeId == item.ID).ToList();
                        }
                        var question = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(resultby);
                        TypeQuestionGlobalGroup.Add(new TypeQuestionGlobal
                        {
                            ID = item.ID,
                            Name = item.Name,
                            Choice = item.Choice,
                            Point = ponitsum,
                            DisplayOrder = item.DisplayOrder,
                            Questions = question.ToList()
                        });
                    }

                    string test = name;
                    // The title is the second dash-separated part of the name when there is one.
                    string[] subs = name.Split('-');
                    if (subs.Length > 1)
                    {
                        test = subs[1];
                    }
                    //lay diem của ccacs thanh phan cau hoi
                    foreach (var item in Levelquestion)
                    {
                        // Points per level are summed in the same way.
                        var resultby = questions.ToList().Where(x => x.LevelId == item.ID).ToList();
                        var ponitsum = resultby.Sum(x => x.Point);
                        int typescore = 0;


                        var question = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(resultby);
                        LevelQuestionGlobalGroup.Add(new LevelQuestionGlobal
                        {
                            ID = item.ID,
                            Name = item.Name,
                            TypeId = item.TypeQuestion.ID,
                            TypeName = item.TypeQuestion.Name,
                            Point = ponitsum,
                            DisplayOrder = item.DisplayOrder,
                            Questions = question.ToList(),
                            TypeScore = typescore
                        });
                    }

                    //lay ket qua cua data
                    var lstansweruser = _answerService.GetAllByListQuestion(loadedQuestionIds);
                    // No answers means no model, as in the print preview.
                    if (lstansweruser.Count() > 0)
                    {
                        var resultview = _mapper.Map<IEnumerable<Answer>, IEnumerable<AnswerViewModel>>(lstansweruser);
                        //gan lai 
                        if (subs.Length > 1)
                        {
                            test = subs[1];
                        }
                        // Display-only Test built from the request values.
                        Test DataTest = new Test
                        {
                            ID = id,
                            Name = test,
                            Description = description,
                            Time = time,
                            View = view
                        };
                        ViewBag.CourseData = coures;
                        ViewBag.TestData = DataTest;
                        ViewBag.QuestionEssay = examLevelEssay;
                        ViewBag.ShoolData = school;
                        //asscending
                        ViewBag.TypeQuestionData = TypeQuestionGlobalGroup.OrderBy(x => x.DisplayOrder).ToList();
                        ViewBag.ChildQuestion = questions;
                        ViewBag.LevelQuestionData = LevelQuestionGlobalGroup.OrderBy(x => x.DisplayOrder).ToList();
                        //lay diem theo dữ liệu da luu lai
                        Exam ExamView = _examService.GetById(exam);
                        // Points come from the stored exam; an unknown exam ID ends in the catch.
                        ViewBag.PointChoice = ExamView.PointChoice;
                        ViewBag.PointEssay = ExamView.PointEssay;
                        if (examLevel.Count() > 0)
                        {
                            ViewBag.ExamLevelData = examLevel;
                        }
                        ViewBag.TypeExport = type;
                        // The answer view models are the model; the questions and groups travel in
                        // ViewBag.
                        return View("PreViewExport", resultview.ToList());
                    }
                    else
                        return View("PreViewExport");
                }

                else
                    return View("PreViewExport");

            }
            catch (Exception e)
            {
                return View("PreViewExport");
            }
        }
        /// <summary>
        /// Prepares the header data for an answer-sheet preview of a test: the course, the school
        /// and a display-only Test titled as in the other previews. The view is rendered without a
        /// model in every case.
        /// </summary>
        [Authorize]
        public ActionResult PreviewAnswerFormOne(int id, string name, string description, int time, string view, int course, int exam)
        {
            try
            {
                var listiquestion = _questionService.GetQuestionByTest(id);
                var coures = _courseService.GetById(course);
                var school = _schoolService.GetByCourse(course);
                // ViewBag is filled only when the test has questions and both the course and
                // school exist; otherwise the same view renders without them.
                if (listiquestion.Count() > 0 && school != null && coures != null)
                {
                    // Selects the test's questions whose type is marked as a choice type.
                    var resultquestionselect = listiquestion.ToList().Where(x => x.TypeQuestion.Choice == true).Distinct();
                    string test = name;
                    // Same title rule as the other previews: the second dash-separated part when
                    // present.
                    string[] subs = name.Split('-');
                    if (subs.Length > 1)
                    {
                        test = subs[1];
                    }
                    Test DataTest = new Test
                    {
                        ID = id,
                        Name = test,
                        Description = description,
                        Time = time,
                        View = view
                    };
                    ViewBag.CourseData = coures;
                    ViewBag.TestData = DataTest;
                    ViewBag.ShoolData = school;
                }
                return View("PreviewAnswerFormOne");

            }
            catch (Exception e)
            {
                return View("PreviewAnswerFormOne");
            }
        }
        /// <summary>
        /// Shows a test's questions and their answers in a partial, with the answers as the model
        /// and the questions in ViewBag.
        /// </summary>
        [Authorize]
        public ActionResult LoadQuestionByTest(int id)
        {
            try
            {
                // Unlike the previews, this loads the questions in one call by test instead of ID
                // by ID.
                var listquestion = _questionService.GetQuestionByTest(id);
                if (listquestion.Count() > 0)
                {
                    ViewBag.QuestionDetailData = listquestion.ToList();
                    List<int> questionId = listquestion.ToList().Select(x => x.ID).ToList();
                    //lay ket qua cua data
                    var lstansweruser = _answerService.GetAllByListQuestion(questionId);

                    // Questions with no stored answers give the partial without a model, though
                    // the questions are already in ViewBag.
                    if (lstansweruser.Count() > 0)
                    {
                        var resultview = _mapper.Map<IEnumerable<Answer>, IEnumerable<AnswerViewModel>>(lstansweruser);
                        return PartialView("ContentDetailQuestionPartital", resultview.ToList());
                    }
                    else
                        return PartialView("ContentDetailQuestionPartital");
                }

                else
                    return PartialView("ContentDetailQuestionPartital");

            }
            catch (Exception e)
            {
                return PartialView("ContentDetailQuestionPartital");
            }
        }
        /// <summary>
        /// Regenerates the tests of an exam. It requires structure rows (essay questions alone are
        /// not enough), deletes the existing tests first, then creates exactly number tests, each
        /// with its own random draw. The result: no question repeats within a test, but different
        /// tests may share questions.
        /// </summary>
        [Authorize]
        public ActionResult EditExam(int id, int course, int topic, string name, int number, int time, string view)
        {
            //thêm đề conj
            try
            {
                var exam = _examService.GetById(id);
                if (exam == null)
                    return Json(new
                    {
                        result = -1,
                        message = "Chưa tồn tại dữ liệu bộ đề"
                    }, JsonRequestBehavior.AllowGet);
                // Only structure rows are checked here, unlike AddExam which also accepts essay
                // questions.
                var lstexamlevel = _examService.GetAllExamLevelByExam(true, id);
                if (lstexamlevel.Count() > 0)
                {
                    //xóa dữ liệu cũ
                    var cleared = _testService.ClearAllTestByExam(exam.ID);
                    if (cleared)
                    {
                        exam.Name = name;
                        exam.NumberTest = number;
                        exam.View = view;
                        exam.Time = time;
                        // PointChoice and PointEssay are not among the fields updated here.
                        exam.CreateBy = User.Identity.Name;
                        exam.CreateDate = DateTime.Now;
                        Result result = _examService.Update(exam);
                        if (result.Status)
                        {
                            //Tạo đề con
                            List<ExamTest> lstexamtest = new List<ExamTest>();
                            // The loop bound is exclusive: number = 3 creates exactly 3 tests,
                            // whereas AddExam would create 4 for the same number.
                            for (int i = 0; i < number; i++)
                            {
                                // A fresh list per test means each test draws independently, so
                                // duplicate checks apply within one test only.
                                List<TestQuestion> lsttestquestion = new List<TestQuestion>();
                                string codeExam = exam.Code;
                                var resultnewID = _testService.GetCode(exam.ID, exam.Code);
                                if (resultnewID.Status)
                                {
                                    codeExam = resultnewID.IDString;
                                }
                                Test test = new Test
                                {
                                    Name = codeExam,
                                    Description = exam.Name,
                                    View = view,
                                    Time = time,
                                };
                                test.CreateBy = User.Identity.Name;
                                test.ActiveBy = User.Identity.Name;
                                Result resultctest = _testService.Add(test);
                                if (resultctest.Status)
                                {
                                    lstexamtest.Add(new ExamTest { ExamId = exam.ID, TestId = resultctest.ID });
                                    //Tạo câu randome vào
                                    foreach (var item in lstexamlevel)
                                    {
                                        int number_random = 0;
                                        var question_vc = _questionService.GetAllByActiveAndCourseTopicLevel(true, course, item.TopicId, item.LevelId).ToList();
                                        // Counts questions not yet drawn for this test; with too
                                        // few the whole exam's tests are cleared and an error is
                                        // returned.
                                        if (item.Number > question_vc.Count(x => !SameValueQuestion(lsttestquestion, x.ID)))
                                        {
                                            _testService.ClearAllTestByExam(exam.ID);
                                            return Json(new
                                            {
                                                result = -1,
                                                message = "Số câu hỏi của độ khó này không đủ"
                                            }, JsonRequestBehavior.AllowGet);
                                        }
                                        // Same rejection sampling as in AddExam, bounded by the
                                        // check above.
                                        while (number_random < item.Number)
                                        {
                                            int index_vc = new Random().Next(0, question_vc.Count());
                                            if (!SameValueQuestion(lsttestquestion, question_vc[index_vc].ID))
                                            {
                                                lsttestquestion.Add(new TestQuestion { QuestionId = question_vc[index_vc].ID, TestId = resultctest.ID });
                                                number_random++;
                                            }
                                        }
                                    }
                                    // Each test's questions are saved as soon as its draw is
                                    // finished, before the next test is created.
                                    if (!_testService.AddQuestionToTest(lsttestquestion, resultctest.ID))
                                    {
                                        _testService.ClearAllTestByExam(exam.ID);
                                        return Json(new
                                        {
                                            result = -1,
                                            message = "Trộn câu hỏi vào đề con không thành công"
                                        }, JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else
                                {
                                    //xoa tat ca cac bản ghi trung lap
                                    _testService.ClearAllTestByExam(exam.ID);
                                    return Json(new
                                    {
                                        result = -1,
                                        message = "Tạo đề con không thành công"
                                    }, JsonRequestBehavior.AllowGet);
                                }
                            }
                            //Bỏ đề con vào bộ đề
                            if (!_testService.AddTestToExam(lstexamtest, exam.ID))
                            {
                                // The links are written once all tests and their questions exist;
                                // failure clears everything generated.
                                _testService.ClearAllTestByExam(exam.ID);
                                return Json(new
                                {
                                    result = -1,
                                    message = "Đưa đề con vào bộ đề không thành công"
                                }, JsonRequestBehavior.AllowGet);
                            }
                            return Json(new
                            {
                                result = 0,
                                message = "Thao tác thành công"
                            }, JsonRequestBehavior.AllowGet);
                        }
                        else
                            return Json(new
                            {
                                result = -1,
                                message = "Tạo đề chưa thành công: " + result.Notication
                            }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new
                        {
                            result = -1,
                            message = "Xóa dữ liệu cũ không thành công"
                        }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new
                    {
                        result = -1,
                        message = "Chưa phân bổ cơ cấu đề"
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Removes one test from an exam and lowers the exam's test count by one. Example:
        /// NumberTest 4 becomes 3 after a successful removal.
        /// </summary>
        [Authorize]
        public ActionResult RemoveTest(int id, int exam)
        {

            try
            {
                //check xem co id test va id exam ko
                //xóa đề thi
                var test = _testService.GetById(id);
                // Both the test and the exam must exist, otherwise nothing is removed.
                var examById = _examService.GetById(exam);
                if (test != null && examById != null)
                {
                    // The service gets both IDs, which suggests it removes the link as well as the
                    // test; its bool result carries no message.
                    var cleared = _testService.ClearAllByTest(exam, id);
                    if (cleared)
                    {
                        // The count is adjusted only after the clear succeeded, so a failed clear
                        // leaves NumberTest unchanged.
                        examById.NumberTest = examById.NumberTest - 1;
                        //cap nhat
                        examById.UpdateBy = User.Identity.Name;
                        examById.UpdateDate = DateTime.Now;
                        // If this update fails, the test is already gone while NumberTest keeps
                        // its old value.
                        if (_examService.Update(examById).Status)
                        {
                            return Json(new
                            {
                                result = 0,
                                message = "Thao tác thành công"
                            }, JsonRequestBehavior.AllowGet);
                        }
                        else
                        {
                            return Json(new
                            {
                                result = -1,
                                message = "Cập nhật số lượng đề con cho bộ đề không thành công"
                            }, JsonRequestBehavior.AllowGet);
                        }
                    }
                    else
                    {
                        return Json(new
                        {
                            result = -1,
                            message = "Xóa đề thi không thành công"
                        }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new
                    {
                        result = -1,
                        message = "Không tồn tại dữ liệu đề thi"
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Linear scan that reports whether a question ID is already in the list; the draws call it
        /// once per candidate, so drawing many questions does work that grows with the square of
        /// the count. Being private, it is not an action, so MVC never routes a request to it.
        /// </summary>
        [Authorize]
        private bool SameValueQuestion(List<TestQuestion> listTestQuestion, int question)
        {
            // Compares only QuestionId; the TestId of the entries plays no part.
            for (int i = 0; i < listTestQuestion.Count(); i++)
            {
                if (listTestQuestion[i].QuestionId == question)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns how many questions exist for a level, topic and course, so the client can limit
        /// the count a user enters. by 0 counts the shared bank, any other value the user's own
        /// questions, and success here is result 1.
        /// </summary>
        [Authorize]
        public JsonResult LoadNumberExamByLevel(int level, int topic, int course, int by)
        {
            try
            {
                if (by == 0)
                {
                    // Count of active shared-bank questions for the given course, topic and level.
                    var question = _questionService.GetAllByActiveAndCourseTopicLevel(true, course, topic, level).ToList();
                    return Json(new
                    {
                        result = 1,
                        number = question.Count
                    }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // Count of the signed-in user's active questions; the mapped list is not part
                    // of the response.
                    var questionUser = _questionService.GetUserByActiveAndCourseTopicLevel(true, course, topic, level, User.Identity.Name, true).ToList();
                    var question = _mapper.Map<IEnumerable<Question>, IEnumerable<QuestionViewModel>>(questionUser);
                    return Json(new
                    {
                        result = 1,
                        number = questionUser.Count
                    }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// Fills the question combobox with the active shared-bank questions of a course, topic and
        /// level.
        /// </summary>
        [Authorize]
        public ActionResult LoadQuestionByTopic(int topic, int level, int course)
        {
            try
            {
                // The null check below runs after ToList; an empty result still reaches the
                // partial as an empty list.
                var listresult = _questionService.GetAllByActiveAndCourseTopicLevel(true, course, topic, level).ToList();
                if (listresult == null)
                    return PartialView("ComboboxQuestionAddExamPartital");
                return PartialView("ComboboxQuestionAddExamPartital", listresult);
            }
            catch (Exception e)
            {
                return PartialView("ComboboxQuestionAddExamPartital");
            }
        }
        /// <summary>
        ///  add nhiều essay
        /// </summary>
        [Authorize]
        public ActionResult AddExamEssayQuestion(int exam, int course, string contentQuestionOne, int pointOneContent, string contentQuestionTwo, int pointTwoContent, string contentQuestionThree, int pointThreeContent, string contentQuestionFour, int pointFourContent, string contentQuestionFive, int pointFiveContent)
        {
            try
            {
                // Counts the essay questions saved successfully; it appears in both the success
                // and the error message.
                int i = 0;
                // Collects one HTML-formatted line per failed insert; stays empty when all inserts
                // succeed.
                string error = "";
                // Each of the five slots is handled on its own: an empty string skips the slot,
                // and a failure in one slot does not stop the others. A null string makes Length
                // throw, which the catch reports after the earlier slots are already saved.
                if (contentQuestionOne.Length > 0)
                {
                    // The submitted content is HTML-decoded only to build the question's Name;
                    // Content below keeps the text exactly as submitted.
                    StringWriter myWriter = new StringWriter();
                    HttpUtility.HtmlDecode(contentQuestionOne, myWriter);
                    string contentSub = myWriter.ToString();
                    // The teaser is taken from the decoded text, with its full length passed as
                    // the limit.
                    string contenName = FunctionHelper.GetTeaserFromContent(contentSub, contentSub.Length);
                    var question = new QuestionEssay
                    {
                        Name = contenName,
                        Content = contentQuestionOne,
                        ExamId = exam,
                        Point = pointOneContent
                    };
                    question.CreateBy = User.Identity.Name;
                    question.ActiveBy = User.Identity.Name;
                    // The essay question is linked to the exam directly through ExamId and carries
                    // its own point value.
                    Result ResultQuestion = _questionEssayService.Add(question);
                    if (ResultQuestion.Status)
                    {
                        i++;
                    }
                    else
                    {
                        // Failures are appended with a "<br>" prefix, so the message is meant for
                        // display as HTML.
                        error = error + "<br> - Lỗi: " + ResultQuestion.Notication;
                    }
                }
                if (contentQuestionTwo.Length > 0)
                {
                    // Second slot: same decode, naming, save and error collection as the first.
                    StringWriter myWriter = new StringWriter();
                    HttpUtility.HtmlDecode(contentQuestionTwo, myWriter);
                    string contentSub = myWriter.ToString();
                    string contenName = FunctionHelper.GetTeaserFromContent(contentSub, contentSub.Length);
                    var question = new QuestionEssay
                    {
                        Name = contenName,
                        Content = contentQuestionTwo,
                        ExamId = exam,
                        Point = pointTwoContent
                    };
                    question.CreateBy = User.Identity.Name;
                    question.ActiveBy = User.Identity.Name;
                    Result ResultQuestion = _questionEssayService.Add(question);
                    if (ResultQuestion.Status)
                    {
                        i++;
                    }
                    else
                    {
                        error = error + "<br> - Lỗi: " + ResultQuestion.Notication;
                    }
                }
                if (contentQuestionThree.Length > 0)
                {
                    // Third slot, processed independently of the others.
                    StringWriter myWriter = new StringWriter();
                    HttpUtility.HtmlDecode(contentQuestionThree, myWriter);
                    string contentSub = myWriter.ToString();
                    string contenName = FunctionHelper.GetTeaserFromContent(contentSub, contentSub.Length);
                    var question = new QuestionEssay
                    {
                        Name = contenName,
                        Content = contentQuestionThree,
                        ExamId = exam,
                        Point = pointThreeContent
                    };
                    question.CreateBy = User.Identity.Name;
                    question.ActiveBy = User.Identity.Name;
                    Result ResultQuestion = _questionEssayService.Add(question);
                    if (ResultQuestion.Status)
                    {
                        i++;
                    }
                    else
                    {
                        error = error + "<br> - Lỗi: " + ResultQuestion.Notication;
                    }
                }
                if (contentQuestionFour.Length > 0)
                {
                    // Fourth slot, processed independently of the others.
                    StringWriter myWriter = new StringWriter();
                    HttpUtility.HtmlDecode(contentQuestionFour, myWriter);
                    string contentSub = myWriter.ToString();
                    string contenName = FunctionHelper.GetTeaserFromContent(contentSub, contentSub.Length);
                    var question = new QuestionEssay
                    {
                        Name = contenName,
                        Content = contentQuestionFour,
                        ExamId = exam,
                        Point = pointFourContent
                    };
                    question.CreateBy = User.Identity.Name;
                    question.ActiveBy = User.Identity.Name;
                    Result ResultQuestion = _questionEssayService.Add(question);
                    if (ResultQuestion.Status)
                    {
                        i++;
                    }
                    else
                    {
                        error = error + "<br> - Lỗi: " + ResultQuestion.Notication;
                    }
                }
                if (contentQuestionFive.Length > 0)
                {
                    // Fifth and last slot, processed independently of the others.
                    StringWriter myWriter = new StringWriter();
                    HttpUtility.HtmlDecode(contentQuestionFive, myWriter);
                    string contentSub = myWriter.ToString();
                    string contenName = FunctionHelper.GetTeaserFromContent(contentSub, contentSub.Length);
                    var question = new QuestionEssay
                    {
                        Name = contenName,
                        Content = contentQuestionFive,
                        ExamId = exam,
                        Point = pointFiveContent
                    };
                    question.CreateBy = User.Identity.Name;
                    question.ActiveBy = User.Identity.Name;
                    Result ResultQuestion = _questionEssayService.Add(question);
                    if (ResultQuestion.Status)
                    {
                        i++;
                    }
                    else
                    {
                        error = error + "<br> - Lỗi: " + ResultQuestion.Notication;
                    }
                }
                //kiểm tra chuổi thông báo rỗng hay kh
                string listerror = "";
                // Any appended error is longer than 2 characters, so this branch means at least
                // one insert failed. Example: 3 saved and 2 failed gives result -1 with the count
                // 3 and both error lines.
                if (error.Length > 2)
                {
                    listerror = "Thêm " + i.ToString() + " câu hỏi thành công. Xảy ra các lỗi sau: <br>" + error;
                    return Json(new
                    {
                        result = -1,
                        message = listerror
                    }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // Reached when every non-empty slot was saved, including the case where all
                    // five were empty and i is 0.
                    return Json(new
                    {
                        result = 0,
                        message = "Thêm " + i.ToString() + "câu hỏi thành công",
                    }, JsonRequestBehavior.AllowGet);
                }

            }
            catch (Exception e)
            {
                return Json(new
                {
                    result = -1,
                    message = e.Message
                }, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
