/*
 * Reads and maintains the User table as User objects. The name lookup reports its outcome as a
 * RetCode value cast to int: 0 for a database failure, 1 when the user is found, 2 when the user
 * is not found, following declaration order. When the user is found, the lookup also fills the
 * caller's ref parameter. Every method opens its own connection and logs errors instead of
 * throwing them.
 */
using MediInfoSysModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Dapper;

namespace MediInfoSysDal
{
    /// <summary>
    /// 返回码
    /// </summary>
    public enum RetCode
    {
        /// <summary>
        /// 网络发生异常
        /// </summary>
        RET_BD_DISCONNECTED,
        /// <summary>
        /// 用户存在
        /// </summary>
        RET_USER_EXIST,
        /// <summary>
        /// 用户不存在
        /// </summary>
        RET_USER_NOTEXIST,
    }


    /// <summary>
    ///  用户数据库操作的类
    /// </summary>
    public class UserDal : BaseDBDal
    {
        #region
        /// <summary>
        /// 根据用户名 查询用户是否存在，若存在，返回用户对象
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public int IsUserExist(string userName, ref User user)
        {
            try
            {
                string sql = "select `Id`,`UserName`,`UserPwd`,`Email` from " + " User where UserName=@UserName";

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                        // Checked again after Open so that a connection that did not open is
                        // reported as RET_BD_DISCONNECTED (0) instead of being queried.
                        if (db.State != ConnectionState.Open) return (int)RetCode.RET_BD_DISCONNECTED;
                    }

                    var users = db.Query<User>(sql, new { UserName = userName });
                    // If several rows share the name, the first one returned is used. When nothing
                    // matches, user is left as the caller passed it.
                    if (users != null && users.Count() > 0)
                    {
                        user = users.First();
                        return (int)RetCode.RET_USER_EXIST;
                    }
                    else
                    {
                        return (int)RetCode.RET_USER_NOTEXIST;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"UserDal.GetUserByUserName() Error:", ex);
                // Every exception, a failed Open included, becomes RET_BD_DISCONNECTED, so the
                // caller cannot tell a query error from a lost connection.
                return (int)RetCode.RET_BD_DISCONNECTED;
            }
        }

        /// <summary>
        /// 得到所有用户
        /// </summary>
        /// <returns></returns>
        public List<User> GetAllUser()
        {
            // Starts empty so that a failed query still returns a list, never null.
            var list = new List<User>();
            try
            {
                string sql = "select `Id`,`UserName`,`UserPwd`,`Email` from " + " User";

                using (var db = this.CreateConnection())
                {
                    if (db.State != ConnectionState.Open)
                    {
                        db.Open();
                    }

                    list = db.Query<User>(sql).ToList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"UserDal.GetAllUser() Error:", ex);
            }
            return list;
        }

        /// <summary>
        /// 添加一个用户
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool InsertUser(User user)
        {
            try
            {
                // Id is not written. The three values are read from the user properties of the
                // same names.
                string sqlInsert = "INSERT INTO User(`UserName`,`UserPwd`,`Email`) VALUES(@UserName,@UserPwd,@Email)";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    return conn.Execute(sqlInsert, user) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"UserDal.InsertUser() Error:", ex);
            }

            return false;
        }

        /// <summary>
        /// 修改一个用户
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool UpdateUser(User user)
        {

            try
            {
                // The row is chosen by Id, and all three fields are overwritten. To change only
                // Email, the caller must still pass the current UserName and UserPwd.
                string sqlUpdate = " update User set `UserName`=@UserName,UserPwd=@UserPwd,Email=@Email where  Id=@Id ";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    return conn.Execute(sqlUpdate, user) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"UserDal.UpdateUser() Error:", ex);
            }

            return false;
        }

        /// <summary>
        /// 根据Id删除一个用户
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool DeleteUser(User user)
        {
            try
            {
                string sqlDelete = "delete from " + " User where  Id=@Id";

                using (var conn = this.CreateConnection())
                {
                    if (conn.State != ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // Only the Id of the given user is used, and it removes at most the row with
                    // that key.
                    return conn.Execute(sqlDelete, new { Id = user.Id }) > 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.WriteError($"UserDal.DeleteUser() Error:", ex);
            }

            return false;
        }

        #endregion
    }
}
