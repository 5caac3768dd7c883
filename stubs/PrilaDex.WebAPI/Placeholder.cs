namespace PrilaDex.WebAPI { }
