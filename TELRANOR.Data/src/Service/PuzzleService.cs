/*
 * Manages puzzle sessions and the puzzles that belong to them through two repositories that share
 * one IUnitOfWork. Puzzles point to their session through SessionID. Sessions can be listed, added
 * and deleted, and all puzzles of a session can be cleared in one call. Puzzle queries sort by ID.
 * Every write commits right away and returns a Result, and the delete methods first look the
 * record up so that a missing id gives a specific message instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELRANOR.Data.Infrastructure;
using TELRANOR.Data.Repositories;
using TELRANOR.Model.Common;
using TELRANOR.Model.Models;

namespace TELRANOR.Service
{
    public interface IPuzzleService
    {
        IEnumerable<PuzzleSession> GetAllSession();

        Result AddSession(PuzzleSession session);

        Result DeleteSessions(int sessionId);

        Result DeleteAllPuzzles(int sessionId);

        IEnumerable<Puzzle> GetAllBySession(int sessionId);

        IEnumerable<Puzzle> GetAllByActive(bool active);

        Puzzle GetByAnswer(string answer);

        Puzzle GetById(int id);

        Result Add(Puzzle puzzle);

        Result Update(Puzzle puzzle);

        Result Delete(int id);
    }

    public class PuzzleService : IPuzzleService
    {
        private readonly IPuzzleRepository _puzzleRepository;
        private readonly IPuzzleSessionRepository _puzzleSessionRepository;
        private readonly IUnitOfWork _unitOfWork;

        public PuzzleService(IPuzzleRepository puzzleRepository, IPuzzleSessionRepository puzzleSessionRepository, IUnitOfWork unitOfWork)
        {
            _puzzleRepository = puzzleRepository;
            _puzzleSessionRepository = puzzleSessionRepository;
            _unitOfWork = unitOfWork;
        }

        #region Session

        public IEnumerable<PuzzleSession> GetAllSession()
        {
            // Materialized so the caller gets a complete list that does not depend on the
            // repository afterwards.
            return _puzzleSessionRepository.GetAll().ToList();
        }

        public Result AddSession(PuzzleSession session)
        {
            // A blank or whitespace-only SessionName is refused before anything reaches the
            // repository, and nothing is committed.
            if (string.IsNullOrWhiteSpace(session.SessionName))
                return new Result { Status = false, Notication = "Vui lòng nhập tên phiên." };
            try
            {
                _puzzleSessionRepository.Add(session);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = session.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result DeleteSessions(int sessionId)
        {
            try
            {
                // The session is loaded first so that an unknown id returns the not-found Result
                // instead of failing inside Delete.
                var session = _puzzleSessionRepository.GetSingleById(sessionId);
                if (session == null)
                    return new Result { Status = false, Notication = "Không tồn tại dữ liệu này" };
                // Deletes the loaded entity rather than deleting by key; the session's puzzles are
                // not removed by this method, which is what DeleteAllPuzzles is for.
                _puzzleSessionRepository.Delete(session);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = sessionId, Notication = "Xoá thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result DeleteAllPuzzles(int sessionId)
        {
            try
            {
                // Removes every puzzle whose SessionID matches; the session row itself stays.
                _puzzleRepository.DeleteMulti(x => x.SessionID == sessionId);
                // The commit runs even when no puzzle matched, and the call still reports success
                // with the session id.
                _unitOfWork.Commit();
                return new Result { Status = true, ID = sessionId, Notication = "Xoá thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        #endregion

        #region Puzzle

        public IEnumerable<Puzzle> GetAllBySession(int sessionId)
        {
            // Ordered by ID, so puzzles come back in the order they were stored.
            return _puzzleRepository.GetMulti(x => x.SessionID == sessionId).OrderBy(x => x.ID).ToList();
        }

        public IEnumerable<Puzzle> GetAllByActive(bool active)
        {
            // Same ID ordering as GetAllBySession, across all sessions.
            return _puzzleRepository.GetMulti(x => x.Active == active).OrderBy(x => x.ID).ToList();
        }

        public Puzzle GetByAnswer(string answer)
        {
            // Exact match on Answer; if several puzzles share an answer, which one is returned is
            // left to the repository.
            return _puzzleRepository.GetSingleByCondition(x => x.Answer == answer);
        }

        public Puzzle GetById(int id)
        {
            return _puzzleRepository.GetSingleById(id);
        }

        public Result Add(Puzzle puzzle)
        {
            try
            {
                // CreateDate is always overwritten with the local server time, whatever the caller
                // set.
                puzzle.CreateDate = DateTime.Now;
                _puzzleRepository.Add(puzzle);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = puzzle.ID, Notication = "Thêm mới thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Update(Puzzle puzzle)
        {
            try
            {
                _puzzleRepository.Update(puzzle);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = puzzle.ID, Notication = "Cập nhật thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        public Result Delete(int id)
        {
            try
            {
                // Looked up first for the same reason as in DeleteSessions: a missing id gives the
                // not-found Result.
                var puzzle = _puzzleRepository.GetSingleById(id);
                if (puzzle == null)
                    return new Result { Status = false, Notication = "Không tồn tại dữ liệu này" };
                _puzzleRepository.Delete(puzzle);
                _unitOfWork.Commit();
                return new Result { Status = true, ID = id, Notication = "Xoá thành công" };
            }
            catch (Exception ex)
            {
                return new Result { Status = false, Notication = ex.Message };
            }
        }

        #endregion
    }
}
