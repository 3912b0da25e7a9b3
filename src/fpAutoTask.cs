namespace EP
{
    //a callback to the task itself so the task will check is need to be
    //canceled.  if true, the task should attemp clean up and return immediately without status
    public delegate bool fpAutoTask(object param);
}
